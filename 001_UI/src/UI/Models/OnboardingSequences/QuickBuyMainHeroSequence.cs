/*
 * Points the player to the main hero quick-buy button whenever the hero becomes affordable, and
 * listens for that button's click. While current, each poll ends as completed after the click,
 * ends without completing if the hero is no longer affordable, or otherwise re-sends the
 * highlight. An abandoned step can start again on a later poll where the hero is affordable.
 */
using Gameplay.Models;

namespace UI.Models.OnboardingSequences
{
    public class QuickBuyMainHeroSequence : OnboardingSequence
    {
        private bool m_QuickBuyComplete = false;

        public QuickBuyMainHeroSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : 
            base(dataContainer, persistentData, sequenceKey)
        {
            m_QuickBuyComplete = isComplete;
        }

        #region getters
        private HeroModel m_HeroModel
        {
            get {return m_DataContainer.heroModel;}
        }

        private QuickBuyHeroModel m_QuickBuyHeroModel
        {
            get {return m_DataContainer.quickBuyHeroModel;}
        }
        #endregion

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                // The click is checked first, since the purchase itself may leave the hero
                // unaffordable.
                if (m_QuickBuyComplete) EndSequence(true);
                else if(!m_HeroModel.canAfford)
                {
                    EndSequence(false);
                }
                else
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightMainHeroQuickbuy, this);
                }
            }
            else if (m_HeroModel.canAfford && m_MainModel.SetCurrentSequence(this))
            {
                m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightMainHeroQuickbuy, this);
                m_QuickBuyHeroModel.onQuickBuyButtonClicked += OnQuickBuyButtonClicked;
            }
        }

        protected override void EndSequenceHelper()
        {
            // Hides the pointer for both endings before the click listener is removed.
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            m_QuickBuyHeroModel.onQuickBuyButtonClicked -= OnQuickBuyButtonClicked;
        }

#region event handlers
        private void OnQuickBuyButtonClicked()
        {
            m_QuickBuyComplete = true;
        }
#endregion
    }
}
