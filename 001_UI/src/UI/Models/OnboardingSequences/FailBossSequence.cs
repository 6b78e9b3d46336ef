/*
 * Explains a failed boss fight. Activation listens for the boss timer expiring, and the next poll
 * after that claims the current-sequence slot, shows the fail-boss popup and drops the timer
 * listener. The popup's button event is captured through connectPopupButton, and a click on it
 * lets the following poll end the sequence as completed.
 */
using Gameplay.Models;
using UnityEngine.UI;

namespace UI.Models.OnboardingSequences
{
    public class FailBossSequence : OnboardingSequence
    {
        private bool m_TimerExpired = false;
        private bool m_PopupCompleted = false;
        private Button.ButtonClickedEvent m_PopupButtonClickEvent;

        public FailBossSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : 
            base(dataContainer, persistentData, sequenceKey)
        {
            // Seeded from persisted completion, though Activate and CheckOnboardingConditions both
            // return early in that case.
            m_PopupCompleted = isComplete;
            m_TimerExpired = isComplete;
        }

        #region getters
        private ProgressionModel m_ProgressionModel
        {
            get { return m_DataContainer.progressionModel; }
        }
        #endregion

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                if (m_PopupCompleted)
                    EndSequence(true);
            }
            else if (m_TimerExpired && m_MainModel.SetCurrentSequence(this))
            {
                 m_MainModel.connectPopupButton += OnPopupButtonConnect;
                 m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowFailBossPopup, this);
                 // The timer listener is removed once the popup is shown, so later expiries do not
                 // set the flag again.
                 m_ProgressionModel.onBossTimerExpired -= OnBossTimerExpired;
            }
        }

        protected override void ActivationHelper()
        {
            m_ProgressionModel.onBossTimerExpired += OnBossTimerExpired;
        }

        protected override void EndSequenceHelper()
        {
            m_PopupButtonClickEvent.RemoveListener(ClickHandler);
        }

#region event handlers
        private void OnBossTimerExpired()
        {
            m_TimerExpired = true;
        }

        private void ClickHandler()
        {
            m_PopupCompleted = true;
        }

        /// <summary>
        /// Checks the label so only the fail-boss popup's button is bound, and detaches itself
        /// after the first match.
        /// </summary>
        private void OnPopupButtonConnect(Button.ButtonClickedEvent clickEvent, EOnboardingSequenceLabel label)
        {
            if (label == EOnboardingSequenceLabel.ShowFailBossPopup)
            {
                m_PopupButtonClickEvent = clickEvent;
                m_PopupButtonClickEvent.AddListener(ClickHandler);
                m_MainModel.connectPopupButton -= OnPopupButtonConnect;
            }
        }
#endregion
    }
}
