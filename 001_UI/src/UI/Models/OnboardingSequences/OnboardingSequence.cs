/*
 * Base for onboarding steps that are polled through CheckOnboardingConditions and share one
 * current-sequence slot on the onboarding model. Subclasses implement the per-poll logic and the
 * cleanup in EndSequenceHelper, and may hook events in ActivationHelper, which Activate skips once
 * the step is done. Completion is persisted in the persistent data under the sequence key plus a
 * fixed suffix, so a finished step stays skipped across sessions.
 */
namespace UI.Models.OnboardingSequences
{
    public abstract class OnboardingSequence
    {
        private const string k_IsCompleteKeySegment = "is_complete_key";

        #region member variables
        protected DataContainer m_DataContainer;
        protected BelroLix.Domain.PersistentData m_PersistentData;
        protected string m_SequenceKey;
        private string m_IsCompleteKey;
        #endregion
 
        #region abstracts
        protected abstract void EndSequenceHelper();
        #endregion
 
        #region constructors
        public OnboardingSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, string sequenceKey)
        {
            m_DataContainer = dataContainer;
            m_PersistentData = persistentData;
            // For example, sequence key "boss" becomes "bossis_complete_key"; no separator is
            // added.
            m_IsCompleteKey = sequenceKey + k_IsCompleteKeySegment;
        }
        #endregion

        #region getters
        protected OnboardingModel m_MainModel
        {
            get {return m_DataContainer.onboardingModel;}
        }
        
        public bool isComplete
        {
            get {return m_PersistentData.GetValue<bool>(m_IsCompleteKey, false);}
            private set
            {
                m_PersistentData.SetValue<bool>(m_IsCompleteKey,value);
            }
        }

        public bool isCurrentSequence
        {
            get {return m_MainModel.currentSequence == this;}
        }
        #endregion
 
        #region public methods
        public void Activate()
        {
            if (isComplete) return;
            ActivationHelper();
        }
        
        protected void EndSequence(bool completed)
        {
            // The flag is persisted first, then the subclass cleans up, then the slot is released;
            // passing false leaves the step eligible to run again.
            isComplete = completed;
            EndSequenceHelper();
            m_MainModel.ClearCurrentSequence(this);
        }

        protected virtual void ActivationHelper(){}
        #endregion
 
        #region checks
        public bool CheckOnboardingConditions()
        {
            // if this sequence is already complete, then we are free to let the next sequence be triggered
            if (isComplete)
                return true;

            CheckOnboardingConditionsHelper();
            return false;
        }
 
        protected abstract void CheckOnboardingConditionsHelper();
        #endregion
    }
}
