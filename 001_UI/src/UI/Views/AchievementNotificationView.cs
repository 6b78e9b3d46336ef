/*
 * Shows a count badge: the number goes into the localized text, and the badge is hidden when the
 * count is zero or negative.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class AchievementNotificationView : MonoBehaviour
    {
        [SerializeField]
        LocalizedText m_Text;

        public void SetNotificationNumber(int number)
        {
            m_Text.SetTemplateText(number.ToString());

            if (number <= 0)
            { 
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
}
