/*
 * Shows the idle gold result: it activates the popup, writes the formatted gold amount and replays
 * the Animator's "In" state from its start.
 */
using GameClient.Localization.UI;
using UnityEngine;

namespace UI.Views
{
    [RequireComponent(typeof(Animator))]
    public class IdleGoldPopupView : MonoBehaviour
    {
        public LocalizedText popupText;
        public double popupIdleThreshold = 1800; // 30 minutes

        public void ShowPopup(double goldEarned)
        {
            gameObject.SetActive(true);
            popupText.SetTemplateText(NumberStringGenerator.GetString(goldEarned));
            GetComponent<Animator>().Play("In", -1, 0f);
        }
    }
}
