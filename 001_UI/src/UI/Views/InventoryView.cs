/*
 * Forwards slot operations by index to the ConsumableView at that position in the list. Each index
 * must be within the list's range, or the list indexer throws.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.Views
{
    public class InventoryView : MonoBehaviour
    {
        /// <summary>
        /// List of 'ConsumableView' instances, which represent the slots in the inventory
        /// </summary>
        public List<ConsumableView> m_ConsumableViewList;

        /// <summary>
        /// Popup and dialog references exposed for other code; this class does not use them.
        /// </summary>
        public BuyInventorySlotPopupView lockedItemSlotPopup;

        public SingleButtonPopupDialogView noConnectionDialog;

        public void SetInventorySlot(int index, Sprite icon)
        {
            m_ConsumableViewList[index].SetGraphic(icon);
        }

        public void TurnInventorySlotOn(int index, bool active)
        {
            m_ConsumableViewList[index].TurnGraphicOn(active);
        }

        public void ClearInventorySlot(int index)
        {
            m_ConsumableViewList[index].ClearGraphic();
        }

        internal void SetInventoryLock(int index, bool locked)
        {
            m_ConsumableViewList[index].SetLock(locked);
        }
    }
}
