using System;
using GameClient.Localization.UI;
using HfxLocalization.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// Configures the UI elements of a the IdleAbility Cell in the HeroMenuItem grid
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class IdleAbilityView : MonoBehaviour
    {
        public LocalizedText multiplierText;
        public LocalizedText timerText;
        public Button startTimerButton;
        public AdUnavailablePopupDialogView unavaliblePopupDialog;

        private Animator m_EffectAnimator;

        /// <summary>
        /// Loads Animation Controller for Idle Button Video Effect
        /// </summary>
        private void Start()
        {
            m_EffectAnimator = GetComponent<Animator>();
        }

        /// <summary>
        /// Removes Animation Controller for Idle Button Video Effect
        /// </summary>
        private void OnDestroy()
        {
            m_EffectAnimator = null;
        }

        /// <summary>
        /// Does nothing while the object is inactive; a zero or negative time hides the timer and
        /// marks the ability inactive.
        /// </summary>
        public void UpdateView(TimeSpan currentTime, TimeSpan maxTime, bool adAvailable)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            bool isActive = currentTime.Ticks > 0;

            if (isActive)
            {
                // Hours are left unpadded and minutes and seconds take two digits, e.g. 1:05:09;
                // days are not shown.
                timerText.SetTemplateText(currentTime.Hours + ":" + string.Format("{0:D2}:{1:D2}", currentTime.Minutes, currentTime.Seconds));

                timerText.gameObject.SetActive(true);
            }
            else
            {
                timerText.gameObject.SetActive(false);
            }

            // video ad player
            if (m_EffectAnimator != null)
            {
                m_EffectAnimator.SetBool("isActive", isActive);
                m_EffectAnimator.SetBool("isAvailable", adAvailable);
                // The connected flag is read live each update, so losing the network changes the
                // effect without any other trigger.
                m_EffectAnimator.SetBool("isConnected", Application.internetReachability != NetworkReachability.NotReachable);
            }
        }
    }
}
