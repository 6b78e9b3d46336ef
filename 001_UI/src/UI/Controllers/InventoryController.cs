using System.Collections.Generic;

using UI.Models;
using UI.Views;

using Assets.Scripts.Online.Controllers;
using UnityEngine;
using UnityEngine.Events;

namespace UI.Controllers
{
	/// <summary>
	/// Binds consumable slot views to the inventory model and handles the paid unlock of locked
	/// slots.
	/// </summary>
	public class InventoryController
	{
		List<ConsumableView> m_ConsumableViewList;
		InventoryView m_InventoryView;
		DataContainer m_DataContainer;
		IOnlineController m_OnlineService;
		PopupBaseView m_PopupBkgView;

        public InventoryController(DataContainer dc, InventoryView iv, PopupBaseView genericPopupView, IOnlineController onlineService, ConsumableView[] cvs)
		{
			m_DataContainer = dc;
			m_InventoryView = iv;
            m_OnlineService = onlineService;

            // Each button captures its own copy of the index; capturing the loop variable would
            // make every button report the final value.
            m_ConsumableViewList = new List<ConsumableView>(cvs.Length);
            for (var i = 0; i < cvs.Length; i++)
            {
                // list has no fixed size so we can add elements
                m_ConsumableViewList.Add(cvs[i]);


                // helper var because lambda functions are sketchy in forloops
                int index = i;
                m_ConsumableViewList[i].activationButton.onClick.AddListener(() => {
                    OnInventoryItemClicked(index);
                });
            }

            m_InventoryModel.onInventoryItemAdded += SetInventorySlot;
			m_InventoryModel.onInventoryShowAddedItem += ShowInventorySlot;
			m_InventoryModel.onClearInventorySlot += ClearInventorySlot;
			m_InventoryModel.onMaxConsummableSlotChanged += UpdateLockIcon;
 
            m_CurrencyModel.onHardCurrencyChangedEvent += UpdateHCTextField;
			m_CollectableMgrModel.onDisplayHC += OnDisplayHardCurrency;
			m_CollectableMgrModel.onProcessHC += OnProcessHardCurrency;
            m_PopupBkgView = genericPopupView;

            m_InventoryView.lockedItemSlotPopup.buyButton.onClick.AddListener(OnSlockUnlockClicked);
            // The price label is set only when the unlock purchase is defined; otherwise the popup
            // keeps its default text.
            if (null != m_ShopMenuModel.unlockSlotPurchase)
            {
                m_InventoryView.lockedItemSlotPopup.SetPrice(m_ShopMenuModel.unlockSlotPurchase.price);
            }
        }

		InventoryModel m_InventoryModel { get { return m_DataContainer.inventoryModel; } }
		CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        ConsumableMenuModel m_ShopMenuModel { get { return m_DataContainer.shopMenuModel; } }
		Gameplay.Models.CollectableManagerModel m_CollectableMgrModel { get { return m_DataContainer.collectableManagerModel; } }

        /// <summary>
        /// Opens a blocking popup while the store purchase runs; its callback closes it whether the
        /// purchase succeeds or fails.
        /// </summary>
        void OnSlockUnlockClicked()
        {
            if (m_OnlineService.IsIABAvailable())
            {
                m_PopupBkgView.OpenPopup();
                // The unlock purchase is assumed non-null here, unlike the price check in the
                // constructor.
                m_OnlineService.BuyPrimaryItem(m_ShopMenuModel.unlockSlotPurchase.primaryTradeId, (uint trId, bool success) => {
                    OnSlockUnlockIABProcessComplete(success);
                }, m_DataContainer.telemetryModel);

            } else
            {
                // The listener is added on each offline click and removed when OK is pressed, so
                // at most one stays attached per dialog opening.
                m_InventoryView.noConnectionDialog.okButton.onClick.AddListener(OnShowNoConnectionClicked);
                m_InventoryView.noConnectionDialog.OpenPopup();
            }
        }

        /// <summary>
        /// A successful premium purchase also flags the ad model before the slot unlock is applied.
        /// </summary>
        void OnSlockUnlockIABProcessComplete(bool success)
        {
            m_PopupBkgView.ClosePopup();
            if (success) {
                m_DataContainer.interstitialAdModel.premiumPurchaseMade = true;
               m_ShopMenuModel.TryPurchaseSlockUnlock();
            }
        }

        void OnShowNoConnectionClicked()
        {
            m_InventoryView.noConnectionDialog.ClosePopup();
            m_InventoryView.noConnectionDialog.okButton.onClick.RemoveListener(OnShowNoConnectionClicked);
        }

        /// <summary>
        /// Slots at or above the new count are shown locked; for example, with 3 slots allowed,
        /// views 0-2 are unlocked and 3 onward are locked.
        /// </summary>
        void UpdateLockIcon(int slots)
        {
            var count = m_InventoryView.m_ConsumableViewList.Count;
            uint index;
            for (index = 0; index < count; index++)
            {
                m_InventoryView.SetInventoryLock((int)index, (index >= slots));
            }
        }
		
		/// <summary>
		/// Indices below maxSlots use the item; higher ones open the unlock popup instead.
		/// </summary>
		public void OnInventoryItemClicked(int index)
		{
            if (index < m_InventoryModel.maxSlots)
            {
                m_InventoryModel.UseItem(index);
            } else
            {
                m_InventoryView.lockedItemSlotPopup.OpenPopup();
            }
        }
	
		void SetInventorySlot(int index)
		{
			m_InventoryView.SetInventorySlot( index, m_InventoryModel.GetConsumableInSlot( index ).m_ConsumableIcon );
		}

		void ShowInventorySlot(int index)
		{
			m_InventoryView.TurnInventorySlotOn( index, true );
		}

		void ClearInventorySlot(int index)
		{
			m_InventoryView.ClearInventorySlot( index );
		}

		void UpdateHCTextField(int hcAmout) {
		}

		void OnDisplayHardCurrency() {
		}

		void OnProcessHardCurrency( double value )
		{
           // The fractional part of the currency value is truncated; for example, 2.9 adds 2.
           m_CurrencyModel.AddHardCurrency((int)value);
		}
	}
}
