/*
 * Holds one hero variation's unlock state and applies its stat buff. Unlocking follows the
 * criterion in HeroVariationData. A zero threshold or a fan count is checked at Init, and a stage
 * count is watched through onStageChanged. A hard-currency purchase is priced from the online
 * store data at construction, and an event-point purchase is paid directly. Every path ends in
 * UnlockVariation, which stores the flag, applies the buff and queues onVariationUnlocked. Init
 * must run once after construction: it unlocks whatever already qualifies, or reapplies the buff
 * of a variation unlocked earlier.
 */
using Assets.Scripts.Online.Controllers;
using Data;
using static Data.StatTrackingData;
using BelroLix;
using BelroLix.Houston.DataModel;
using Scripts;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace UI.Models
{
    public class VariationModel
    {
        public delegate void OnVariationUnlocked(VariationModel model);

        public OnVariationUnlocked onVariationUnlocked;

        #region Member variables
        private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;
		private BelroLix.Domain.PersistentData m_PersistentData;
        private Data.HeroVariationData m_VariationData;
        private IOnlineController m_OnlineService;
        #endregion

        #region Member variables, set by constructor for online access
        /// <summary>
        /// Both stay 0 when the variation is not a hard-currency purchase or no matching store
        /// trade is found; a zero price makes CanAfford and PurchaseWithHardCurrency refuse.
        /// </summary>
        private int m_UnlockHCRequired;
        private uint m_StoreItemId;
        #endregion

        #region Constructors
        public VariationModel(HeroVariationData data, DataContainer dataContainer, ViewUpdateEvents updateEvents, BelroLix.Domain.PersistentData persistentData, IOnlineController onlineService)
        {
            m_DataContainer = dataContainer;
            m_UpdateEvents = updateEvents;
			m_PersistentData = persistentData;
            m_VariationData = data;
            m_OnlineService = onlineService;

            //update the cost from the store data
            if (data.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrencyPurchase)
            {
                // Scans the secondary trades for the first one whose first obtained item lists the
                // variation's unlockHoustonTagForHC among its parameter values. That trade's cost
                // quantity becomes the price, and the item's id is kept for crediting and for
                // restoring purchases.
                StoreData storeData = m_OnlineService.GetStoreData(System.DateTime.UtcNow);
                StoreData.SecondaryTrade foundTrade = null;
                StoreData.Item foundItem = null;
                foreach (var secondaryTrade in storeData.database.m_secondaryTradeDict.Values)
                {
                    // Only gettings[0] is examined, and the dictionary indexer throws if that item
                    // id is absent from m_itemDict.
                    var item = storeData.database.m_itemDict[secondaryTrade.gettings[0].itemId];
                    if (item.paramDict.ContainsValue(m_VariationData.unlockHoustonTagForHC))
                    {
                        foundTrade = secondaryTrade;
                        foundItem = item;
                        break;
                    }
                }

                if (foundTrade != null)
                {
                    // Setup unlock cost.
                    m_UnlockHCRequired = (int)foundTrade.cost.quantity;
                    m_StoreItemId = foundItem.id;
                }
            }

            if (data.unlockCriteria == HeroVariationData.EUnlockCriteria.StageCount)
            {
                // Only stage-count variations listen for stage changes.
                m_ProgressionModel.onStageChanged += OnStageChange;
            }
        }
        #endregion

        #region Accessors - Data
        private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }
        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
        private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }
        #endregion

        #region Accessors
        public HeroVariationData variationData
        {
            get
            {
                return m_VariationData;
            }
        }

        public int unlockHCRequired
        {
            get
            {
                return m_UnlockHCRequired;
            }
        }
        #endregion

        #region PlayerPrefs
        /// <summary>
        /// Keys for the unlock and seen flags in PersistentData.
        /// </summary>
        const string unlockKey = "variation_is_unlocked";
        const string hasBeenEquippedKey = "variation_has_been_equipped";

        public bool unlocked
        {
            get
            {
				return m_PersistentData.GetValue(unlockKey, false);
            }
            private set
            {
                // Telemetry and the stat increment fire only on the false-to-true transition, and
                // only for variations that cost something: a positive store price for
                // hard-currency ones, a positive threshold for the rest. Free variations unlock
                // silently, and the value is stored in every case.
                if(value && !unlocked)
                {
                    if(m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrencyPurchase)
                    {
                        if(m_UnlockHCRequired > 0)
                        {
                            m_DataContainer.telemetryModel.ContentUnlocked("customization", variationData.name);
                            m_DataContainer.telemetryModel.HCSpent("customization", variationData.name, m_VariationData.unlockThreshold);
                            m_StatTrackingModel[EStatType.IncrementalUpgradesPurchased]++;
                        }
                    }
                    else
                    {
                        if(m_VariationData.unlockThreshold > 0)
                        {
                            m_DataContainer.telemetryModel.ContentUnlocked("customization", variationData.name);
                            m_StatTrackingModel[EStatType.IncrementalUpgradesPurchased]++;
                        }
                    }
                }

				m_PersistentData.SetValue(unlockKey, value);
            }
        }

        public bool hasBeenSeen
        {
            get
            {
				return m_PersistentData.GetValue(hasBeenEquippedKey, false);
            }
            set
            {
                if(value)
                {
                    // Marking the variation seen refreshes the call-to-action notifications.
                    m_DataContainer.callToActionModel.UpdateNotifications();
                }

				m_PersistentData.SetValue(hasBeenEquippedKey, value);
            }
        }

        public bool shouldNotify
        {
            get
            {
                // Hard-currency variations notify while still locked once they become affordable;
                // all others notify after unlocking. Either way, a seen variation stays quiet.
                // Calling CanAfford here can clear hasBeenSeen.
                if(m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrencyPurchase)
                {
                    return !unlocked && this.CanAfford() == true && hasBeenSeen == false;
                }
                else
                {
                    return unlocked && hasBeenSeen == false;
                }
            }
        }
        #endregion

        public void Init()
        {
            if (!unlocked)
            {
                // A zero threshold unlocks at once, except for hard-currency items, and is marked
                // seen so it raises no notification.
                if (m_VariationData.unlockThreshold == 0 && m_VariationData.unlockCriteria != HeroVariationData.EUnlockCriteria.HardCurrencyPurchase)
                {
                    UnlockVariation();
                    hasBeenSeen = true;
                }
                //fans check as a failsafe in case of non-smooth fan count changes
                else if (m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.FanCount)
                {
                    // Fan-count variations are checked only here, against the current prestige
                    // points.
                    if(m_ProgressionModel.prestigePoints >= m_VariationData.unlockThreshold)
                    {
                        UnlockVariation();
                    }
                }
            }
            else
            {
                // Buffs are added onto the hero's values, so each ApplyBuff call stacks another
                // increment; Init applies it once for a variation unlocked earlier.
                ApplyBuff();
            }
        }

        void OnStageChange(int stage)
        {
            if(!unlocked && m_VariationData.unlockCriteria == Data.HeroVariationData.EUnlockCriteria.StageCount)
            {
                // Unlocks once the reached stage meets the threshold. Example: a threshold of 25
                // unlocks on stage 25 or higher.
                if(stage >= m_VariationData.unlockThreshold)
                {
                    UnlockVariation();
                }
            }
        }
        
        public void PurchaseWithHardCurrency()
        {
            if(!unlocked && 
               m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrencyPurchase && 
               m_CurrencyModel.hardCurrency >= m_UnlockHCRequired && m_UnlockHCRequired > 0)
            {
                var item = new UserItem { id = m_StoreItemId, amount = 1 };
                // Currency is deducted and the variation unlocked only after the online service
                // accepts the store item credit; if the credit fails, nothing changes.
                if(m_OnlineService.CreditStoreItem(item, true, 1))
                {
                    m_CurrencyModel.SubtractHardCurrency(m_UnlockHCRequired);
                    UnlockVariation();
                }
            }
        }

        public void PurchaseWithEventPoints()
        {
            if(!unlocked && 
               m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.EventPoint && 
               m_CurrencyModel.eventPoints >= variationData.unlockThreshold)
            {
				// Example: 150 event points against a threshold of 100 leaves 50.
				m_CurrencyModel.eventPoints -= variationData.unlockThreshold;
                UnlockVariation();
            }
        }

        public bool CanAfford()
        {
            // Returns true only for a locked variation whose hard-currency or event-point price
            // the player can pay.
            if(!unlocked)
            {
                if(m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrencyPurchase &&
                    m_CurrencyModel.hardCurrency >= m_UnlockHCRequired && m_UnlockHCRequired > 0)
                {
                    return true;
                }

                if (m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.EventPoint &&
                    m_CurrencyModel.eventPoints >= variationData.unlockThreshold)
                {
                    return true;
                }
            }

			// Every false result, including one for an already unlocked variation, also clears
			// hasBeenSeen, so shouldNotify can fire again once the variation becomes affordable.
			hasBeenSeen = false;
			return false;
        }

        public void RestorePurchases(List<UserItem> userItems)
        {
            // Unlocks when any restored item matches the store id found at construction.
            int itemIndex = userItems.FindIndex(x => x.id == m_StoreItemId);
            if(itemIndex >= 0)
            {
                UnlockVariation();
            }
        }

        public void UnlockVariation()
        {
            // Setting unlocked first lets its setter see the old false value, which the telemetry
            // check relies on.
            unlocked = true;

            ApplyBuff();

            if(onVariationUnlocked != null)
            {
                // The callback is queued through m_UpdateEvents with this model as its argument.
                m_UpdateEvents.AddEvent(delegate {
                    onVariationUnlocked(this);
                });
            }
        }

        public void ApplyBuff()
        {
            switch(m_VariationData.variationBuff)
            {
                case HeroVariationData.EVariationBuff.ExtaDamage:
                    // Extra damage goes to the hero and to every sidekick in the list, purchased
                    // or not. Example: a buffAmount of 0.1 on a multiplier of 1.0 gives 1.1. Any
                    // buff value not listed here changes nothing.
                    m_HeroModel.damageMultiplier += m_VariationData.buffAmount;
                    // Apply to Player's Wingmen.
                    m_SidekickModelList.ForEach(x => x.damageMultiplier += m_VariationData.buffAmount);
                    break;
                case HeroVariationData.EVariationBuff.ExtraCritChance:
                    m_HeroModel.criticalChance += m_VariationData.buffAmount;
                    break;
                case HeroVariationData.EVariationBuff.ExtraCritDamage:
                    m_HeroModel.criticalDamage += m_VariationData.buffAmount;
                    break;
                case HeroVariationData.EVariationBuff.BonusFans:
                    m_ProgressionModel.prestigeBonus += m_VariationData.buffAmount;
                    break;
            }
        }
    }
}
