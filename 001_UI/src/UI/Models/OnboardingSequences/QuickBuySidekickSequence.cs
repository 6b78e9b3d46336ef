/*
 * Same flow as the main hero quick-buy step, but aimed at the sidekick the quick-buy model last
 * purchased. It highlights the sidekick quick-buy while that sidekick is affordable, completes
 * after the quick-buy click, and ends without completing if affordability is lost.
 */
using Gameplay.Models;

namespace UI.Models.OnboardingSequences
{
    public class QuickBuySidekickSequence : OnboardingSequence
    {
        private bool m_QuickBuyComplete = false;

        public QuickBuySidekickSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : 
            base(dataContainer, persistentData, sequenceKey)
        {
            m_QuickBuyComplete = isComplete;
        }

        #region getters
        private SidekickModel m_TargetModel
        {
            // Resolved on every access, so the target follows lastPurchasedSidekickId as it
            // changes; the id is used directly as a list index, e.g. id 2 picks the third
            // sidekick.
            get {return m_DataContainer.sidekickModelList[m_QuickBuyModel.lastPurchasedSidekickId];}
        }

        private QuickBuySidekickModel m_QuickBuyModel
        {
            get {return m_DataContainer.quickBuySidekickModel;}
        }
        #endregion

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                // Checked before affordability because the purchase can use up the funds.
                if (m_QuickBuyComplete) EndSequence(true);
                else if(!m_TargetModel.canAfford)
                {
                    EndSequence(false);
                }
                else
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightSidekickQuickbuy, this);
                }
            }
            else if (m_TargetModel.canAfford && m_MainModel.SetCurrentSequence(this))
            {
                m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightSidekickQuickbuy, this);
                // Click listener added only after the slot is claimed, so clicks before that do
                // not count.
                m_QuickBuyModel.onQuickBuyButtonClicked += OnQuickBuyButtonClicked;
            }
        }

        protected override void EndSequenceHelper()
        {
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            m_QuickBuyModel.onQuickBuyButtonClicked -= OnQuickBuyButtonClicked;
        }

#region event handlers
        private void OnQuickBuyButtonClicked()
        {
            m_QuickBuyComplete = true;
        }
#endregion
    }
}
