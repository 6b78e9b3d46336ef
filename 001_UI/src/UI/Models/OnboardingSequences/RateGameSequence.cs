/*
 * Asks for a game rating once stage progression reaches a fixed stage and the device has a network
 * connection. When it claims the slot, it shows the rate-game popup and collects both the confirm
 * and decline button events through connectPopupButton. Either click finishes the popup. On the
 * next poll a confirm also sends the open-rate-game event, and the step ends as completed either
 * way, so it is asked only once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Models.OnboardingSequences
{
    public class RateGameSequence : OnboardingSequence
    {
        private Button.ButtonClickedEvent m_ConfirmedClickEvent;
        private Button.ButtonClickedEvent m_DeclinedClickEvent;
        /// <summary>
        /// Compared with &gt;=, so reaching this stage or any later one triggers the prompt.
        /// </summary>
        private const int k_TargetStage = 76;
        private bool m_Confirmed = false;
        private bool m_PopupComplete = false;
    
        public RateGameSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : base(dataContainer, persistentData, sequenceKey)
        {
        }
        
        #region getters
        private ProgressionModel m_ProgressionModel
        {
            get { return m_DataContainer.progressionModel; }
        }
        #endregion
        
        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence){
                if (m_PopupComplete)
                {
                    if (m_Confirmed)
                    {
                        // Sent before EndSequence, while this step still holds the current slot.
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.OpenRateGame,this);
                    }
                    EndSequence(true);
                }
            }
            else if (m_ProgressionModel.stageProgression >= k_TargetStage && 
                // Without a network no popup can show, so the step leaves the slot to later steps
                // and is tried again on a later check.
                Application.internetReachability != NetworkReachability.NotReachable &&
                m_MainModel.SetCurrentSequence(this))
            {
                 m_MainModel.connectPopupButton += OnPopupConnect;
                 m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowRateGamePopup, this);
             }
        }

        private void OnPopupConnect(Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label) {
            if (label == EOnboardingSequenceLabel.ConnectConfirmButton ) {
                m_ConfirmedClickEvent = clickedEvent;
                m_ConfirmedClickEvent.AddListener(ConfirmClickHandler);
            }
            else if (label == EOnboardingSequenceLabel.ConnectDeclineButton) {
                m_DeclinedClickEvent = clickedEvent;
                m_DeclinedClickEvent.AddListener(DeclineClickHandler);
            }

            // Stays subscribed until both buttons are bound, since each arrives as a separate call
            // with its own label.
            if (m_ConfirmedClickEvent != null && m_DeclinedClickEvent != null) {
                m_MainModel.connectPopupButton -= OnPopupConnect;
            }
        }
        
        /// <summary>
        /// Sets the confirm flag along with completion so the next poll knows which button was
        /// pressed.
        /// </summary>
        private void ConfirmClickHandler()
        {
            m_Confirmed = true;
            m_PopupComplete = true;
        }
        
        private void DeclineClickHandler()
        {
            m_PopupComplete = true;
        }
        
        protected override void EndSequenceHelper()
        {
            m_ConfirmedClickEvent.RemoveListener(ConfirmClickHandler);
            m_DeclinedClickEvent.RemoveListener(DeclineClickHandler);
        }
    }
}
