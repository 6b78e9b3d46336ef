/*
 * Shows a consumables popup after an inventory item is added while no sequence is running.
 * Activation subscribes to item-added events. Once an item arrives and the slot is claimed, it
 * stops listening for items and waits for the popup to hand over its button through
 * connectPopupButton. After that button is clicked, it ends as completed on the next poll.
 */
using UnityEngine.UI;

namespace UI.Models.OnboardingSequences
{
    public class ConsumablesSequence : OnboardingSequence
    {
        private bool m_InventoryItemAdded = false;
        private bool m_PopupComplete = false;
        /// <summary>
        /// Click event handed over by the popup, kept so EndSequenceHelper can remove the same
        /// listener it added.
        /// </summary>
        private Button.ButtonClickedEvent m_ClickEvent;

        public ConsumablesSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : 
            base(dataContainer, persistentData, sequenceKey)
        {
            m_InventoryItemAdded = isComplete;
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
            // Items added while any sequence holds the slot, including this one, are ignored, so
            // only an item added while the slot is free triggers the popup.
            if (m_MainModel.currentSequence != null) return;

            m_InventoryItemAdded = true;
        }

        private void OnPopupButtonConnect(Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label)
        {
            if (label == EOnboardingSequenceLabel.ShowConsumablesPopup)
            {
                m_ClickEvent = clickedEvent;
                m_ClickEvent.AddListener(ClickHandler);
                // Unsubscribed after the first matching label, so later popups do not rebind the
                // handler.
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
            m_ClickEvent.RemoveListener(ClickHandler);
        }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                if (m_PopupComplete) EndSequence(true);
            }
            else if (m_InventoryItemAdded && m_MainModel.SetCurrentSequence(this))
            {
                // Subscribing before the show event is sent means a button hand-over made during
                // that event is already heard.
                m_MainModel.connectPopupButton += OnPopupButtonConnect;
                m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowConsumablesPopup, this);
                m_InventoryModel.onInventoryItemAdded -= OnInventoryItemAddedCB;
            }
        }
    }
}
