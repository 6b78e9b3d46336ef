/*
 * Offers an ad or a plain claim for idle gold each time the idle farm awards it. It only ever ends
 * with EndSequence(false), so it never records itself as complete and can run again. On the poll
 * after an award it captures the accumulated idle currency, claims the slot, shows the idle gold
 * popup and listens for the ad being declined or the claim confirmed. Either handler spawns soft
 * currency coins and marks the popup done, and the next poll ends the sequence and clears the
 * award flag.
 */
using Gameplay.Models;

namespace UI.Models.OnboardingSequences{
	public class IdleGoldSequence : OnboardingSequence {
        private bool m_IdleGoldAwarded = false;
        private bool m_PopupComplete = false;
        /// <summary>
        /// Captured when the popup is shown; the accepted path uses this value, while the declined
        /// path reads the current accumulated amount at click time.
        /// </summary>
        private double idleGoldToBeAwarded;

		public IdleGoldSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : 
            base(dataContainer, persistentData, sequenceKey)
		{
			m_IdleGoldAwarded = false;
		}

        #region getters
        private IdleFarmModel m_IdleFarmModel
        {
            get { return m_DataContainer.idleFarmModel; }
        }
        
        private AdModel m_AdModel
        {
            get { return m_DataContainer.adModel; }
        }

        private CollectableManagerModel m_CollectableManagerModel
        {
            get { return m_DataContainer.collectableManagerModel; }
        }
        #endregion
        
        protected override void ActivationHelper()
        {
            m_IdleFarmModel.onIdleGoldAwarded += OnIdleGoldAwarded;
        }
        
        private void OnIdleGoldAwarded()
        {
            m_IdleGoldAwarded = true;
            m_PopupComplete = false;
        }
        
        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                if (m_PopupComplete)
                {
                    EndSequence(false);
                    // Cleared so the next run waits for a fresh award event.
                    m_IdleGoldAwarded = false;
                }
            }
            else if (m_IdleGoldAwarded) 
            {
                idleGoldToBeAwarded = m_IdleFarmModel.IdleCurrencyAccumulated;
                if (m_MainModel.SetCurrentSequence(this))
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowIdleGoldPopup, this);
                    m_AdModel.adDeclined += AdDeclined;
                    m_AdModel.claimConfirmed += AdAccepted;
                }
            }
        }
        
        private void AdAccepted() 
        {
            m_PopupComplete = true;
            // Passes 20 and a tenth of the captured amount, e.g. 500 captured gives 50; the
            // declined path passes 10 instead of 20.
            m_CollectableManagerModel.SpawnSoftCurrencyCoins(20, idleGoldToBeAwarded / 10, 0);
        }
        
        private void AdDeclined() {
            m_PopupComplete = true;
            m_CollectableManagerModel.SpawnSoftCurrencyCoins(10, m_IdleFarmModel.IdleCurrencyAccumulated / 10, 0);
        }

        protected override void EndSequenceHelper()
        {
            m_AdModel.adDeclined -= AdDeclined;
            m_AdModel.claimConfirmed -= AdAccepted;
        }
	}
}
