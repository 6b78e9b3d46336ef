/*
 * Guides the player to buy any sidekick once at least one is affordable, then shows a follow-up
 * popup. On start it highlights the first sidekick and listens for level-ups on every sidekick
 * model. After a level-up, the next poll hides the pointer, drops those listeners, shows the
 * sidekick popup once and waits for the button handed over through connectPopupButton. If no
 * sidekick is affordable before a level-up, it ends without completing so it can start again.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace UI.Models.OnboardingSequences
{
    public class PurchaseSidekickSequence : OnboardingSequence
    {
        private bool m_SidekickLeveledUp = false;
        private bool m_PopupShown = false;
        private bool m_PopupComplete = false;
        private Button.ButtonClickedEvent m_ClickEvent;

        public PurchaseSidekickSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : 
            base(dataContainer, persistentData, sequenceKey)
        {
            m_SidekickLeveledUp = isComplete;
        }

        #region getters
        private List<SidekickModel> m_SidekickModelList
        {
            get {return m_DataContainer.sidekickModelList;}
        }
        #endregion
        
        /// <summary>
        /// Linear scan that returns on the first affordable sidekick; an empty list gives false.
        /// </summary>
        private bool CanAffordASidekick()
        {
            for (int i = 0; i < m_SidekickModelList.Count; i++)
            {
                if (m_SidekickModelList[i].canAfford) return true;
            }
            return false;
        }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                // A level-up takes priority over affordability, since paying for it can leave
                // nothing affordable.
                if (m_SidekickLeveledUp)
                {
                    if (!m_PopupShown)
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
                        m_SidekickModelList.ForEach(x => x.onSidekickLeveledUp -= OnSidekickLeveledUpCB);
                        m_MainModel.connectPopupButton += OnPopupButtonConnect;
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowSidekickPopup, this);
                        // Stops the popup from being shown again on later polls while waiting for
                        // its click.
                        m_PopupShown = true;
                    }
                    else if (m_PopupComplete)
                    {
                        EndSequence(true);
                    }
                }
                else if (!CanAffordASidekick())
                {
                    EndSequence(false);
                }
                else
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightFirstSidekick, this);
                }
            }
            else if (CanAffordASidekick() && m_MainModel.SetCurrentSequence(this))
            {
                m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightFirstSidekick, this);
                m_SidekickModelList.ForEach(x => x.onSidekickLeveledUp += OnSidekickLeveledUpCB);
            }
        }
        
#region event handlers
        private void OnPopupButtonConnect(Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label)
        {
            if (label == EOnboardingSequenceLabel.HighlightFirstSidekick)
            {
                m_ClickEvent = clickedEvent;
                m_ClickEvent.AddListener(ClickHandler);
                m_MainModel.connectPopupButton -= OnPopupButtonConnect;
            }
        }

        private void ClickHandler()
        {
            m_PopupComplete = true;
        }
#endregion

        protected override void EndSequenceHelper()
        {
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            // Cleanup covers both endings: listeners and the popup hook may still be attached when
            // the step ends early for lack of funds, and removing a handler that is not attached
            // has no effect.
            m_SidekickModelList.ForEach(x => x.onSidekickLeveledUp -= OnSidekickLeveledUpCB);
            m_MainModel.connectPopupButton -= OnPopupButtonConnect;
            // The click event is only set once a popup button was bound, so it may still be null
            // here.
            if (m_ClickEvent != null)
            {
                m_ClickEvent.RemoveListener(ClickHandler);
            }
        }

        private void OnSidekickLeveledUpCB(int id)
        {
            OnSidekickLevelup();
        }

        private void OnSidekickLevelup()
        {
            m_SidekickLeveledUp = true;
        }
    }
}
