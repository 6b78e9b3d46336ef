/*
 * Shows a popup the first time the inventory is full. Each item added while no sequence is running
 * rechecks every slot. Once all slots hold a consumable and the slot is claimed, it stops
 * listening for items and binds the popup's button through connectPopupButton. It then ends as
 * completed on the poll after that button is clicked.
 */
using UnityEngine.UI;

namespace UI.Models.OnboardingSequences
{
    public class MaxInventorySequence : OnboardingSequence
    {
        private bool m_MaxInventoryReached = false;
        private bool m_PopupComplete = false;
        private Button.ButtonClickedEvent m_ClickEvent;

        public MaxInventorySequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : 
            base(dataContainer, persistentData, sequenceKey)
        {
            m_MaxInventoryReached = isComplete;
            m_PopupComplete = isComplete;
        }

        #region getters
        private InventoryModel m_InventoryModel
        {
            get { return m_DataContainer.inventoryModel; }
        }
        #endregion

        protected override void ActivationHelper()
        {
            m_InventoryModel.onInventoryItemAdded += OnInventoryItemAddedCB;
        }

#region event handlers
        private void OnInventoryItemAddedCB(int index)
        {
            OnInventoryItemAdded();
        }

        private void OnInventoryItemAdded()
        {
            // Ignored while any sequence holds the slot, so the full-inventory flag is only
            // recomputed when this step could start.
            if (m_MainModel.currentSequence != null) return;

            // Assumes full, then any empty slot clears it. For example, with 4 slots and slot 2
            // empty the result is false. With zero slots the loop does not run and the flag stays
            // true.
            m_MaxInventoryReached = true;
            for (int i = 0; i < m_InventoryModel.maxSlots; i++)
            {
                if (m_InventoryModel.GetConsumableInSlot(i) == null)
                    m_MaxInventoryReached = false;
            }
        }

        private void OnPopupButtonConnect(Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label)
        {
            if (label == EOnboardingSequenceLabel.ShowMaxInventoryPopup)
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

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                if (m_PopupComplete) EndSequence(true);
            }
            else if (m_MaxInventoryReached && m_MainModel.SetCurrentSequence(this))
            {
                // Item listener removed once the slot is claimed, so the flag is no longer
                // recomputed.
                m_InventoryModel.onInventoryItemAdded -= OnInventoryItemAddedCB;
                m_MainModel.connectPopupButton += OnPopupButtonConnect;
                m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowMaxInventoryPopup, this);
            }
        }

        protected override void EndSequenceHelper()
        {
            m_ClickEvent.RemoveListener(ClickHandler);
        }
    }
}
