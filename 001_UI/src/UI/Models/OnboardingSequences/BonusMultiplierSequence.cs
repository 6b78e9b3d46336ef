/*
 * Guides the player to the bonus multiplier button once an ad has loaded. When polled while not
 * current, and the ad model reports a loaded ad, it claims the current-sequence slot, asks for the
 * highlight and listens for the idle ability button click. On a later poll after that click, it
 * hides the pointer and ends as completed, which unsubscribes the listener.
 */
using UI.Models;

namespace UI.Models.OnboardingSequences
{
    public class BonusMultiplierSequence : OnboardingSequence
    {
        /// <summary>
        /// Set by the click handler and read on the next poll, so the sequence ends one check after
        /// the click rather than inside the event.
        /// </summary>
        private bool m_ButtonClicked = false;

        public BonusMultiplierSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : 
            base(dataContainer, persistentData, sequenceKey)
        {
            m_ButtonClicked = isComplete;
        }

        #region getters
        private IdleAbilityModel m_IdleAbilityModel
        {
            get { return m_DataContainer.idleAbilityModel; }
        }

        private AdModel m_AdModel
        {
            get { return m_DataContainer.adModel; }
        }
        #endregion

#region event handlers
        private void OnButtonClicked()
        {
            m_ButtonClicked = true;
        }
#endregion

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                if (m_ButtonClicked)
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
                    EndSequence(true);
                }
            }
            else if (m_AdModel.adLoaded && m_MainModel.SetCurrentSequence(this))
            {
                m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightBonusMultiplier, this);
                m_IdleAbilityModel.onButtonClickedEvent += OnButtonClicked;
            }
        }

        protected override void EndSequenceHelper()
        {
            m_IdleAbilityModel.onButtonClickedEvent -= OnButtonClicked;
        }
    }
}
