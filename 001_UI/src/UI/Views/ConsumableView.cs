/*
 * One consumable slot button: an icon that can be set, shown or cleared, and a lock overlay.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    [RequireComponent(typeof(Button))]
    public class ConsumableView : MonoBehaviour
    {
        public Image                consumableIcon;
        public Image                lockIcon;


        /// <summary>
        /// Looks up the Button on every access; RequireComponent guarantees that one exists.
        /// </summary>
        public Button               activationButton    { get { return GetComponent<Button>(); } }

        public void SetGraphic(Sprite icon)
        {
            consumableIcon.sprite = icon;
        }
        public void TurnGraphicOn(bool active)
        {
            consumableIcon.gameObject.SetActive(active);
        }
        public void SetLock(bool locked)
        {
            lockIcon.gameObject.SetActive(locked);
        }

        /// <summary>
        /// Hides the icon and also drops its sprite, so TurnGraphicOn(true) alone shows an empty
        /// image.
        /// </summary>
        public void ClearGraphic()
        {
            consumableIcon.gameObject.SetActive( false );
            consumableIcon.sprite = null;
        }

    }
}
