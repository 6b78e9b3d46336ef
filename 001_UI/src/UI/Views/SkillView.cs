/*
 * Shows a skill button with a cooldown overlay. Init caches the Button that
 * UpdateSkillCooldownTimer uses, so it must run first. While time remains, the button is disabled
 * and a mm:ss timer and radial fill are shown; at zero the overlay hides and the button is enabled
 * again.
 */
using UI.Models;
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views
{
    [RequireComponent(typeof(Button))]
    public class SkillView : MonoBehaviour
    {
        private Button m_SkillBtn;

        public Button skillBtn
        {
            get { return m_SkillBtn; }
        }

        public Image skillIcon;
        public Image skillCooldownIcon;
        public LocalizedText timerText;

        public void Init()
        {
            // If either reference is unassigned, Init returns early and skillBtn stays unset.
            bool isErrored = false;

            if (null == skillIcon)
            {
                isErrored = true;
            }

            if (null == timerText)
            {
                isErrored = true;
            }

            if (isErrored)
            {
                return;
            }
            m_SkillBtn = GetComponent<Button>();
        }

        public void ShowButton()
        {
            skillIcon.gameObject.SetActive(true);
        }

        public void HideButton()
        {
            skillIcon.gameObject.SetActive(false);
            skillCooldownIcon.gameObject.SetActive(false);
        }


        public void UpdateSkillCooldownTimer(float time, float maxTime)
        {
            // Nothing changes while the icon is hidden, so the button keeps whatever interactable
            // state it had.
            if(skillIcon.gameObject.activeInHierarchy)
            {
                if (time > 0)
                {
                    skillBtn.interactable = false;
                    skillCooldownIcon.gameObject.SetActive(true);
                    // For 125.7 seconds left, minutes is 2 and seconds is 5, giving "02:05"; with
                    // maxTime 300 the fill is about 0.42.
                    int minutes = Mathf.FloorToInt(time / 60f);
                    int seconds = Mathf.FloorToInt(time - 60 * minutes);
                    timerText.SetTemplateText(minutes.ToString("D2") + ":" + seconds.ToString("D2"));
                    skillCooldownIcon.fillAmount = time / maxTime;
                }

                else
                {
                    skillCooldownIcon.gameObject.SetActive(false);
                    skillBtn.interactable = true;
                }
            }
        }
    }
}
