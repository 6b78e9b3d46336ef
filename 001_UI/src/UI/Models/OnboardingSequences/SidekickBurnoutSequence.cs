/*
 * Shows the sidekick burnout popup the first time any sidekick is burned out while the slot is
 * free. It binds the popup's button through connectPopupButton and ends as completed on the poll
 * after that button is clicked.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace UI.Models.OnboardingSequences
{
    public class SidekickBurnoutSequence : OnboardingSequence
    {
        private bool m_PopupCompleted = false;
        private Button.ButtonClickedEvent m_PopupButtonClickEvent;

        public SidekickBurnoutSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : 
            base(dataContainer, persistentData, sequenceKey)
        {
            m_PopupCompleted = isComplete;
        }

        #region getters
        private List<SidekickModel> m_SidekickModelList
        {
            get { return m_DataContainer.sidekickModelList; }
        }
        #endregion

        /// <summary>
        /// The trigger is polled rather than event-driven: each check scans the sidekick list for
        /// any burned-out entry, and Exists returns false on an empty list.
        /// </summary>
        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                if (m_PopupCompleted)
                    EndSequence(true);
            }
            else if (m_SidekickModelList.Exists(x=>x.isBurnedOut) && m_MainModel.SetCurrentSequence(this))
            {
                 m_MainModel.connectPopupButton += OnPopupButtonConnect;
                 m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowSidekickBurnoutPopup, this);
            }
        }

        protected override void EndSequenceHelper()
        {
            m_PopupButtonClickEvent.RemoveListener(ClickHandler);
        }

#region event handlers
        private void ClickHandler()
        {
            m_PopupCompleted = true;
        }

        private void OnPopupButtonConnect(Button.ButtonClickedEvent clickEvent, EOnboardingSequenceLabel label)
        {
            // Only the burnout popup's button is bound, after which the handler detaches itself.
            if (label == EOnboardingSequenceLabel.ShowSidekickBurnoutPopup)
            {
                m_PopupButtonClickEvent = clickEvent;
                m_PopupButtonClickEvent.AddListener(ClickHandler);
                m_MainModel.connectPopupButton -= OnPopupButtonConnect;
            }
        }
#endregion
    }
}
