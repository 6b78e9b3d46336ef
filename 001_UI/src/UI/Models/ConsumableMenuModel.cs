using System;
using System.Collections.Generic;
using BelroLix.Domain;
using BelroLix.Houston.DataModel;
using Data;
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// The shop, built from the store data: hard currency packs and the inventory slot unlock are
	/// bought with real money through the online controller, consumables with hard currency.
	/// </summary>
	public class ConsumableMenuModel : MenuModel
	{
		/// <summary>
		/// A consumable sold for hard currency (a secondary trade whose item is tagged with the
		/// consumable's asset name).
		/// </summary>
		public class ConsumablePurchase
		{
			public ConsumableData consumable;
			public int price;
			public uint secondaryTradeId;
			public DateTime startDate;
			public DateTime endDate;
		}

		/// <summary>
		/// A real-money pack (primary trade) that gives hard currency.
		/// </summary>
		public class HardCurrencyPurchase
		{
			public uint primaryTradeId;
			public string price;
			public string purchaseName;
			public string purchaseDescription;
			public int hardCurrencyAmount;
			public DateTime startDate;
			public DateTime endDate;
		}

		/// <summary>
		/// The real-money purchase (a primary trade giving no hard currency) that opens more
		/// inventory slots.
		/// </summary>
		public class UnlockSlotPurchase
		{
			public uint primaryTradeId;
			public uint itemId;
			public int slots;
			public string price;
			public string name;
			public string description;
		}

		public delegate void OnStoreChange();
		public OnStoreChange onStoreChange;

		public List<HardCurrencyPurchase> primaryStore = new List<HardCurrencyPurchase>();
		public List<ConsumablePurchase> secondaryStore = new List<ConsumablePurchase>();
		public UnlockSlotPurchase unlockSlotPurchase;

		private const string k_SlotsPurchasedKey = "slots_purchased";

		private StoreData m_StoreData;

		public ConsumableMenuModel(DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData, StoreData storeData) : base(dCont, updateEvents, persistentData)
		{
			m_StoreData = storeData;
		}

		private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
		private InventoryModel m_InventoryModel { get { return m_DataContainer.inventoryModel; } }

		/// <summary>
		/// Slot items bought so far, saved so a restore only adds the slots still missing.
		/// </summary>
		private int m_SlotsPurchased
		{
			get { return m_PersistentData.GetValue(k_SlotsPurchasedKey, 0); }
			set { m_PersistentData.SetValue(k_SlotsPurchasedKey, value); }
		}

		/// <summary>
		/// The hard currency item is the one secondary trades are paid with; a primary trade that
		/// gives it is a currency pack, the first other primary trade is the slot unlock.
		/// </summary>
		public void PopulateStore()
		{
			primaryStore.Clear();
			secondaryStore.Clear();
			unlockSlotPurchase = null;

			StoreData.Database database = m_StoreData.database;
			uint hardCurrencyItemId = 0;
			foreach (StoreData.SecondaryTrade trade in database.m_secondaryTradeDict.Values)
			{
				hardCurrencyItemId = trade.cost.itemId;
				StoreData.Item item = database.m_itemDict[trade.gettings[0].itemId];
				ConsumableData consumable = m_DataContainer.consumableData.Find(x => item.paramDict.ContainsValue(x.name));
				if (consumable != null)
				{
					secondaryStore.Add(new ConsumablePurchase { consumable = consumable, price = (int)trade.cost.quantity, secondaryTradeId = trade.id, startDate = trade.startDate, endDate = trade.endDate });
				}
			}

			foreach (StoreData.PrimaryTrade trade in database.m_primaryTradeDict.Values)
			{
				StoreData.Product product = database.m_productDict[trade.productId];
				StoreData.ItemQuantity getting = trade.gettings[0];
				if (getting.itemId == hardCurrencyItemId)
				{
					primaryStore.Add(new HardCurrencyPurchase { primaryTradeId = trade.id, price = product.formattedPrice, purchaseName = product.localizedTitle, purchaseDescription = product.localizedDescription, hardCurrencyAmount = (int)getting.quantity, startDate = trade.startDate, endDate = trade.endDate });
				}
				else if (unlockSlotPurchase == null)
				{
					unlockSlotPurchase = new UnlockSlotPurchase { primaryTradeId = trade.id, itemId = getting.itemId, slots = (int)getting.quantity, price = product.formattedPrice, name = product.localizedTitle, description = product.localizedDescription };
				}
			}

			if (onStoreChange != null)
			{
				m_UpdateEvents.AddEvent(() => { onStoreChange(); });
			}
		}

		/// <summary>
		/// A pack can be bought while its trade runs; trade dates are in the device's local time,
		/// like the store data.
		/// </summary>
		public bool IsAvailablePrimary(int index)
		{
			DateTime now = DateTime.Now;
			return now >= primaryStore[index].startDate && now <= primaryStore[index].endDate;
		}

		/// <summary>
		/// A consumable can be bought while its trade runs and the hard currency covers it.
		/// </summary>
		public bool IsAvailableSecondary(int index)
		{
			DateTime now = DateTime.Now;
			ConsumablePurchase purchase = secondaryStore[index];
			return now >= purchase.startDate && now <= purchase.endDate && m_CurrencyModel.hardCurrency >= purchase.price;
		}

		/// <summary>
		/// Called once the store reports the pack paid: credits its hard currency.
		/// </summary>
		public void TryPrimaryPurchase(int index)
		{
			m_CurrencyModel.AddHardCurrency(primaryStore[index].hardCurrencyAmount);
		}

		/// <summary>
		/// Spends the hard currency for a consumable; false, and nothing spent, when it is not
		/// available.
		/// </summary>
		public bool TrySecondaryPurchase(int index)
		{
			if (!IsAvailableSecondary(index))
			{
				return false;
			}

			ConsumablePurchase purchase = secondaryStore[index];
			m_CurrencyModel.SubtractHardCurrency(purchase.price);
			m_DataContainer.telemetryModel.HCSpent("shop", purchase.consumable.name, purchase.price);
			return true;
		}

		/// <summary>
		/// A bought consumable goes to the first empty slot; with none free it is used at once.
		/// </summary>
		public void TrySecondaryPurchaseConsumable(int index)
		{
			if (TrySecondaryPurchase(index))
			{
				m_InventoryModel.AddConsumable(secondaryStore[index].consumable);
			}
		}

		/// <summary>
		/// Called once the store reports the slot unlock paid.
		/// </summary>
		public void TryPurchaseSlockUnlock()
		{
			m_SlotsPurchased += unlockSlotPurchase.slots;
			m_InventoryModel.maxSlots += unlockSlotPurchase.slots;
		}

		/// <summary>
		/// The store holds amount slot items: the slots not yet opened on this device are opened.
		/// Packs are used up when bought, so only the slot unlock is restored.
		/// </summary>
		public void RestorePrimaryItems(uint id, uint amount)
		{
			if (unlockSlotPurchase != null && id == unlockSlotPurchase.itemId && amount > m_SlotsPurchased)
			{
				m_InventoryModel.maxSlots += (int)amount - m_SlotsPurchased;
				m_SlotsPurchased = (int)amount;
			}
		}
	}
}
