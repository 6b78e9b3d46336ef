/*
 * Points the player to the first skill in the skill list as soon as they can afford it, listening
 * for that skill's unlock. While current, each poll does one of three things: it ends as completed
 * once the unlock arrives, ends without completing if the skill stops being affordable (so it can
 * start again later), or otherwise re-sends the highlight.
 */
namespace UI.Models.OnboardingSequences
{
    public class PurchasePlayerSkillSequence : OnboardingSequence
    {
        private bool m_SkillPurchased = false;

        public PurchasePlayerSkillSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, string sequenceKey) : base(dataContainer, persistentData, sequenceKey)
        {
            m_SkillPurchased = isComplete;
        }

        #region getters
        private SkillModel m_TargetSkill
        {
            get {return m_DataContainer.skillModelList[0];}
        }
        #endregion

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                // The purchase check comes before affordability, since buying the skill can leave
                // it unaffordable.
                if (m_SkillPurchased) 
                {
                    EndSequence(true);
                }
                else if(!m_TargetSkill.canAfford)
                {
                    EndSequence(false);
                }
                else
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightPlayerSkill, this);
                }
            }
            else if (m_TargetSkill.canAfford && m_MainModel.SetCurrentSequence(this))
            {
                m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightPlayerSkill, this);
                m_TargetSkill.onUnlockedCB += OnSkillUnlocked;
            }
        }

        protected override void EndSequenceHelper()
        {
            // Pointer hidden on both outcomes, completed or abandoned.
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            m_TargetSkill.onUnlockedCB -= OnSkillUnlocked;
        }

#region event handlers
        private void OnSkillUnlocked(int id)
        {
            OnPlayerSkillPurchased();
        }

        private void OnPlayerSkillPurchased()
        {
            m_SkillPurchased = true;
        }
#endregion
    }
}
