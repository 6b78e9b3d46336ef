using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// One category tab of the hero customization screen (body, guitar, bandana), with a badge
    /// counting the new outfits in it.
    /// </summary>
    public class CustomizationTabView : MonoBehaviour
    {
        public Button toggleButton;
        public GameObject selectedObject;
        public GameObject notifyIcon;
        public LocalizedText notifyCountText;

        /// <summary>
        /// The open tab cannot be pressed again.
        /// </summary>
        public void SetSelected(bool selected)
        {
            selectedObject.SetActive(selected);
            toggleButton.interactable = !selected;
        }

        public void SetNotify(int count)
        {
            notifyIcon.SetActive(count > 0);
            notifyCountText.SetTemplateText(count.ToString());
        }
    }
}
