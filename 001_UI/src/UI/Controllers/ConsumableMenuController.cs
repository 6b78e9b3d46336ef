/*
 * Runs the shop menu. It rebuilds the item list when the store changes, updates each item's
 * enabled state when hard currency changes, and routes purchase clicks. Primary items and the slot
 * unlock go through in-app billing in the online service; secondary items and the gold pile go
 * straight to the consumable model. Billing purchases keep the generic popup open until the
 * service calls back, and the model purchase is tried only on success. The gold pile row is kept
 * so its description can be recomputed at each stage change.
 */
using UI.Models;
using UI.Views;
using System.Collections.Generic;
using Assets.Scripts.Online.Controllers;
using Data;

namespace UI.Controllers
{
    public class ConsumableMenuController
    {
        private ShopMenuView m_MainView;
        private PopupBaseView m_PopupBkgView;
        /// <summary>
        /// Index of the secondary item whose click opened the full-inventory popup; it is read when
        /// the confirm button is pressed, so only the last clicked item is bought.
        /// </summary>
        private int m_ClickedItemIndex;

        private DataContainer m_DataContainer;
        private IOnlineController m_OnlineService;

        /// <summary>
        /// Null until OnStoreChanged finds a gold pile item, and OnStageChanged does nothing before
        /// then; if several gold pile items exist, only the last one is kept.
        /// </summary>
        private SecondaryShopItemView goldPileViewItem;
        private ConsumableMenuModel.ConsumablePurchase goldPilePurchaseItem;

        private ConsumableMenuModel m_ShopMenuModel
        {
            get { return m_DataContainer.shopMenuModel; }
        }

        private InventoryModel m_InventoryModel
        {
            get { return m_DataContainer.inventoryModel; }
        }

        private CurrencyModel m_CurrencyModel
        {
            get { return m_DataContainer.currencyModel; }
        }

        public ConsumableMenuController(DataContainer dataContainer, ShopMenuView view, IOnlineController onlineService, PopupBaseView genericPopupView)
        {
            m_DataContainer = dataContainer;
            m_OnlineService = onlineService;
            m_MainView = view;
            m_MainView.Init();

            m_ShopMenuModel.onMenuToggleEvent += OnMenuToggled;
            m_MainView.toggleHeightBtn.onClick.AddListener(m_ShopMenuModel.CloseMenu);
            m_ShopMenuModel.onStoreChange += OnStoreChanged;
            m_CurrencyModel.onHardCurrencyChangedEvent += OnHardCurrencyChange;
            dataContainer.progressionModel.onStageChanged += OnStageChanged;

            m_PopupBkgView = genericPopupView;
            // Both confirm listeners run on one click in the order they were added: first the
            // purchase attempt, then the popup closes.
            m_MainView.fullInventoryPopup.confirmButton.onClick.AddListener(() =>
            {
                 m_ShopMenuModel.TrySecondaryPurchaseConsumable(m_ClickedItemIndex);
            });
            m_MainView.fullInventoryPopup.confirmButton.onClick.AddListener(m_MainView.fullInventoryPopup.ClosePopup);
            m_MainView.fullInventoryPopup.cancelButton.onClick.AddListener(m_MainView.fullInventoryPopup.ClosePopup);
            m_MainView.restorePurchaseButton.onClick.AddListener(OnRestorePurchaseClicked);
        }

        void OnHardCurrencyChange(int hardCurrency)
        {
            // N0 adds group separators and no decimals in the current culture, e.g. 12345 shows as
            // 12,345 in English.
            m_MainView.SetHardCurrency(hardCurrency.ToString("N0"));

            for(int i = 0; i < m_ShopMenuModel.primaryStore.Count; i++)
            {
                m_MainView.SetPrimaryEnabled(i, m_ShopMenuModel.IsAvailablePrimary(i));
            }

            for(int i = 0; i < m_ShopMenuModel.secondaryStore.Count; i++)
            {
                m_MainView.SetSecondaryEnabled(i, m_ShopMenuModel.IsAvailableSecondary(i));
            }
        }
        
        public void ShowView()
        {
            m_MainView.gameObject.SetActive(true);
            OnHardCurrencyChange(m_CurrencyModel.hardCurrency);
        }

        public void HideView()
        {
            m_MainView.gameObject.SetActive(false);
        }

        void OnMenuToggled(bool show)
        {
            if(show)
            {
                ShowView();
            }
            else
            {
                HideView();
            }
        }

        void OnStageChanged(int stage)
        {
            if((null != goldPileViewItem))
            {
                // The amount is recomputed from the item's effect amount each stage, and the new
                // text replaces the row's description.
                double goldPileAmount = m_DataContainer.currencyModel.UseGoldPilePotentialCollection(goldPilePurchaseItem.consumable.m_EffectAmount);
                string goldPileAmountString = NumberStringGenerator.GetString(goldPileAmount);
                goldPileViewItem.SetDescription(goldPilePurchaseItem.consumable.GetFormatedAndLocalizedInfostring(true, goldPileAmountString));
            }
        }

        void OnStoreChanged()
        {
            // The view is rebuilt in a fixed order, with index going up by one per element: gold
            // pile items, remove-ads text, optional slot unlock, primary items, separator, outfit
            // set, other secondary items, then restore purchases. For example, one gold pile, a
            // slot unlock and two primary items put remove-ads at 1, the unlock at 2, primaries at
            // 3 and 4, the separator at 5 and the outfit set at 6.
            m_MainView.ClearViewItems();

            int index = 0;
            for(int i = 0; i < m_ShopMenuModel.secondaryStore.Count; i++)
            {
                // A local copy per iteration gives each click lambda its own index instead of the
                // shared for-loop variable.
                int secondIndex = i;
                ConsumableMenuModel.ConsumablePurchase purchaseItem = m_ShopMenuModel.secondaryStore[i];
                if(purchaseItem.consumable.m_Effect == EConsumableEffect.GoldPile)
                {
                    goldPilePurchaseItem = m_ShopMenuModel.secondaryStore[i];
                    double goldPileAmount = m_DataContainer.currencyModel.UseGoldPilePotentialCollection(m_ShopMenuModel.secondaryStore[i].consumable.m_EffectAmount);
                    string goldPileAmountString = NumberStringGenerator.GetString(goldPileAmount);
                    goldPileViewItem = m_MainView.AddSecondaryStoreNonConsItem(goldPilePurchaseItem, index++, goldPileAmountString);
                    goldPileViewItem.purchaseButton.onClick.AddListener(() =>
                    {
                        OnGoldPilePurchaseClicked(secondIndex);
                    });
                }
            }

            m_MainView.PositionRemoveAdsText(index++);

            if(m_ShopMenuModel.unlockSlotPurchase != null)
            {
                PrimaryShopItemView view = m_MainView.AddUnlockSlotItem(m_ShopMenuModel.unlockSlotPurchase, index++);
                view.purchaseButton.onClick.AddListener(() =>
                {
                    // unlockSlotPurchase is read when the button is clicked, not when the row is
                    // built.
                    OnSlockUnlockClicked(m_ShopMenuModel.unlockSlotPurchase.primaryTradeId);
                });
                
            }

            for (int i = 0; i < m_ShopMenuModel.primaryStore.Count; i++)
            {
                int index1 = i;
                PrimaryShopItemView view = m_MainView.AddPrimaryStoreItem(m_ShopMenuModel.primaryStore[i], i, index++);
                view.purchaseButton.onClick.AddListener(() =>
                {
                    // The trade id is also looked up at click time, through the captured index1.
                    OnPrimaryStoreButtonClicked(index1, m_ShopMenuModel.primaryStore[index1].primaryTradeId);
                });
            }

            m_MainView.PositionSeperatorObj(index++);
            m_MainView.PositionOutfitSet(index++);

            for (int i = 0; i < m_ShopMenuModel.secondaryStore.Count; i++)
            {
                int secondIndex = i;
                if(m_ShopMenuModel.secondaryStore[i].consumable.m_Effect != EConsumableEffect.GoldPile)
                {
                    SecondaryShopItemView view = m_MainView.AddSecondaryStoreItem(m_ShopMenuModel.secondaryStore[i], index++);
                    view.purchaseButton.onClick.AddListener(() =>
                    {
                        OnSecondaryStoreButtonClicked(secondIndex);
                    });
                }
            }

            m_MainView.PositionRestorePurchaseItem(index++);

            // Enabled states are applied once all the new rows are in place.
            OnHardCurrencyChange(m_CurrencyModel.hardCurrency);
            
        }

        void OnRestorePurchaseClicked()
        {
            // Restores with the service first, then reads the user's items into a fresh list and
            // passes them to the shop, variation and perk models.
            m_OnlineService.RestorePurchases();

            List<UserItem> userItems = new List<UserItem>();
            m_OnlineService.GetUserItems(userItems);
            foreach(var item in userItems)
            {
                m_ShopMenuModel.RestorePrimaryItems(item.id, item.amount);
            }

            m_DataContainer.variationModelList.ForEach(delegate(VariationModel x) { x.RestorePurchases(userItems); });
            m_DataContainer.perkModelList.ForEach(delegate(PerkModel x) { x.RestorePurchases(userItems); });
            OnHardCurrencyChange(m_CurrencyModel.hardCurrency);
        }

        void OnSlockUnlockClicked(uint tradeId)
        {
            // Without billing, a no-connection dialog opens; OnShowNoConnectionClicked removes the
            // listener it was added as, so the dialog does not collect handlers over repeated
            // failures.
            if(m_OnlineService.IsIABAvailable())
            {
                // The generic popup stays open until the purchase callback closes it; on failure
                // it only closes, and the shop model is left unchanged.
                m_PopupBkgView.OpenPopup();
                m_OnlineService.BuyPrimaryItem(tradeId, (uint trId, bool success) =>
                {
                    OnSlockUnlockIABProcessComplete(success);
                }, m_DataContainer.telemetryModel);
            }
            else
            {
                m_MainView.noConnectionDialog.okButton.onClick.AddListener(OnShowNoConnectionClicked);
                m_MainView.noConnectionDialog.OpenPopup();
            }
        }

        void OnSlockUnlockIABProcessComplete(bool success)
        {
            m_PopupBkgView.ClosePopup();
            if (success)
            {
                // A successful paid purchase also sets premiumPurchaseMade on the interstitial ad
                // model before the unlock is granted.
                m_DataContainer.interstitialAdModel.premiumPurchaseMade = true;
                m_ShopMenuModel.TryPurchaseSlockUnlock();
            }
        }

        void OnPrimaryStoreButtonClicked(int index, uint tradeId)
        {
            if(m_OnlineService.IsIABAvailable())
            {
                m_PopupBkgView.OpenPopup();
                m_OnlineService.BuyPrimaryItem(tradeId, (uint trId, bool success) =>
                {
                    OnPrimaryStoreButtonIABProcessComplete(success, index);
                }, m_DataContainer.telemetryModel);
            }
            else
            {
                m_MainView.noConnectionDialog.okButton.onClick.AddListener(OnShowNoConnectionClicked);
                m_MainView.noConnectionDialog.OpenPopup();
            }
        }

        void OnShowNoConnectionClicked()
        {
            m_MainView.noConnectionDialog.ClosePopup();
            m_MainView.noConnectionDialog.okButton.onClick.RemoveListener(OnShowNoConnectionClicked);
        }

        void OnPrimaryStoreButtonIABProcessComplete(bool success, int index)
        {
            m_PopupBkgView.ClosePopup();
            if (success)
            {
                m_DataContainer.interstitialAdModel.premiumPurchaseMade = true;
                m_ShopMenuModel.TryPrimaryPurchase(index);
            }
        }

        void OnGoldPilePurchaseClicked(int index)
        {
            // The return value is treated as purchase success. Only then is the gold pile applied,
            // with its duration cast to int, which truncates (30.9 becomes 30).
            bool playSound = m_ShopMenuModel.TrySecondaryPurchase(index);            
            if(playSound)
            {
                m_DataContainer.currencyModel.UseGoldPile(m_ShopMenuModel.secondaryStore[index].consumable.m_EffectAmount, (int)m_ShopMenuModel.secondaryStore[index].consumable.m_EffectDuration);
            }
        }

        void OnSecondaryStoreButtonClicked(int index)
        {
            // Scans slots 0 to maxSlots-1 and stops at the first null; if maxSlots is 0, no slot
            // counts as free and the popup path is taken.
            bool hasEmptySlot = false;
            for (int i = 0; i < m_InventoryModel.maxSlots; i++)
            {
                if (m_InventoryModel.GetConsumableInSlot(i) == null)
                {
                    hasEmptySlot = true;
                    break;
                }
            }
            if (hasEmptySlot)
            {
                m_ShopMenuModel.TrySecondaryPurchaseConsumable(index);
            }
            else
            {
                // The index is stored for the popup's confirm listener, which calls
                // TrySecondaryPurchaseConsumable directly without this slot check.
                m_ClickedItemIndex = index;
                m_MainView.fullInventoryPopup.OpenPopup();
            }
        }
    }
}
