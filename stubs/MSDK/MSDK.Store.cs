// Stand-in for the native online SDK behind 002_part's MSDK.cs: the store. The catalogue (game
// items, real-money trades, item-priced trades) comes from the data file the game ships
// (Resources MSDKStoreCatalogue); the user's items are kept locally. Item-priced purchases are
// paid from the user's items; a real-money purchase is never paid here (no payment happens), so
// it answers FAILED unless a test has called StandIn_SetPurchasesPaid(true).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public partial class MSDK
{
	private const string k_CatalogueResource = "MSDKStoreCatalogue";

	private class Catalogue
	{
		public List<msdk_StoreItem> items = new List<msdk_StoreItem>();
		public List<msdk_PrimaryStoreItem> primaryStore = new List<msdk_PrimaryStoreItem>();
		public List<msdk_SecondaryStoreItem> secondaryStore = new List<msdk_SecondaryStoreItem>();
	}

	private static Catalogue s_Catalogue;
	private static Store_RefreshCallback s_StoreRefreshCallback;
	private static bool s_PurchasesPaid;
	private static Dictionary<uint, msdk_TransactionStatus> s_Purchases = new Dictionary<uint, msdk_TransactionStatus>();
	private static int[] s_RestoredSecondaryItems;

	/// <summary>
	/// Test use only: whether real-money purchases come back paid (they do not by default).
	/// </summary>
	public static void StandIn_SetPurchasesPaid(bool paid)
	{
		s_PurchasesPaid = paid;
	}

	public static void Store_RegisterRefreshCallback(Store_RefreshCallback callback)
	{
		s_StoreRefreshCallback = callback;
	}

	/// <summary>
	/// Reads the catalogue; the store is available when it could be read.
	/// </summary>
	public static void Store_CallInit()
	{
		bool available = StoreCatalogue().items.Count > 0;
		Complete("storeInit", available ? msdk_Result.SUCCESS : msdk_Result.MSDK_UNKNOW_ERROR);
		if (s_StoreRefreshCallback != null)
		{
			s_StoreRefreshCallback(available ? MSDK_TRUE : MSDK_FALSE);
		}
	}

	public static msdk_Status Store_StatusInit()
	{
		return StatusOf("storeInit");
	}

	public static msdk_Result Store_ResultInit()
	{
		return ResultOf("storeInit");
	}

	public static void Store_Release()
	{
		Release("storeInit");
	}

	public static msdk_PrimaryStoreItem[] Store_PrimaryStore()
	{
		return StoreCatalogue().primaryStore.ToArray();
	}

	public static msdk_SecondaryStoreItem[] Store_SecondaryStore()
	{
		return StoreCatalogue().secondaryStore.ToArray();
	}

	public static msdk_StoreItem[] Store_GameItems()
	{
		return StoreCatalogue().items.ToArray();
	}

	/// <summary>
	/// The items the user holds, with their amounts.
	/// </summary>
	public static msdk_StoreItem[] Store_UserItems()
	{
		return State().userItems.Select(pair => StoreItem(pair.Key, pair.Value)).ToArray();
	}

	public static void Store_CallBuyPrimaryItem(msdk_PrimaryStoreItem item)
	{
		msdk_TransactionStatus status = msdk_TransactionStatus.FAILED;
		if (s_PurchasesPaid)
		{
			bool repeat = State().boughtPrimaryItems.Contains(item.itemId) && item.storePack.m_productType == msdk_ProductType.CONSUMABLE;
			status = repeat ? msdk_TransactionStatus.SUCCESS_PURCHASED_REPEAT_CONSUMABLE : msdk_TransactionStatus.SUCCESS_PURCHASED;
			s_State.boughtPrimaryItems.Add(item.itemId);
			CreditItems(item.gettings);
		}
		s_Purchases[item.itemId] = status;
		Complete("buy:" + item.itemId, msdk_Result.SUCCESS);
	}

	public static msdk_Status Store_StatusBuyPrimaryItem(msdk_PrimaryStoreItem item)
	{
		return StatusOf("buy:" + item.itemId);
	}

	public static msdk_PrimaryPurchaseResult Store_ResultBuyPrimaryItem(msdk_PrimaryStoreItem item)
	{
		msdk_PrimaryPurchaseResult result = new msdk_PrimaryPurchaseResult();
		result.transactionStatus = s_Purchases[item.itemId];
		return result;
	}

	public static void Store_ReleaseBuyPrimaryItem(msdk_PrimaryStoreItem item)
	{
		s_Purchases.Remove(item.itemId);
		Release("buy:" + item.itemId);
	}

	/// <summary>
	/// Pays the trade's price from the user's items and credits what it gives; null when the user
	/// holds too little of the price item.
	/// </summary>
	public static msdk_StoreItem[] Store_BuySecondaryItem(msdk_SecondaryStoreItem item)
	{
		uint held;
		State().userItems.TryGetValue(item.priceItem.itemId, out held);
		if (held < item.priceAmount)
		{
			return null;
		}
		s_State.userItems[item.priceItem.itemId] = held - item.priceAmount;
		s_State.boughtSecondaryItems.Add(item.itemId);
		CreditItems(item.gettings);
		return item.gettings;
	}

	public static void Store_CreditItem(msdk_StoreItem item)
	{
		CreditItems(new[] { item });
	}

	/// <summary>
	/// Takes the amount from the user's items (never below none).
	/// </summary>
	public static void Store_ConsumeItem(msdk_StoreItem item)
	{
		uint held;
		if (State().userItems.TryGetValue(item.itemId, out held))
		{
			s_State.userItems[item.itemId] = held - Math.Min(held, item.amount);
			SaveState();
		}
	}

	/// <summary>
	/// Restores from what the user bought: the item-priced trades bought, and the items held.
	/// </summary>
	public static void Store_CallRestoreItems()
	{
		s_RestoredSecondaryItems = State().boughtSecondaryItems.Distinct().Select(id => (int)id).ToArray();
		Complete("restore", msdk_Result.SUCCESS);
	}

	public static int[] Store_RestoreSecondaryStore()
	{
		return s_RestoredSecondaryItems ?? new int[0];
	}

	public static void Store_ReleaseRestoreSecondaryStore()
	{
		s_RestoredSecondaryItems = null;
	}

	public static msdk_Status Store_StatusRestoreItems()
	{
		return StatusOf("restore");
	}

	public static msdk_Result Store_ResultRestoreItems()
	{
		return ResultOf("restore");
	}

	public static void Store_ReleaseRestoreItems()
	{
		Release("restore");
	}

	private static void CreditItems(IEnumerable<msdk_StoreItem> items)
	{
		foreach (msdk_StoreItem item in items)
		{
			uint held;
			State().userItems.TryGetValue(item.itemId, out held);
			s_State.userItems[item.itemId] = held + item.amount;
		}
		SaveState();
	}

	/// <summary>
	/// The catalogue's item with the given amount (an item missing from it has no title and no args).
	/// </summary>
	private static msdk_StoreItem StoreItem(uint itemId, uint amount)
	{
		msdk_StoreItem item = StoreCatalogue().items.Find(entry => entry.itemId == itemId);
		item.itemId = itemId;
		item.amount = amount;
		item.args = item.args ?? new Dictionary<string, string>();
		return item;
	}

	/// <summary>
	/// The catalogue as the data file gives it: the trades name their gettings and price item by
	/// id and amount, and get the rest from the catalogue's items.
	/// </summary>
	private static Catalogue StoreCatalogue()
	{
		State();
		if (s_Catalogue == null)
		{
			TextAsset data = Resources.Load(k_CatalogueResource, typeof(TextAsset)) as TextAsset;
			s_Catalogue = data == null ? new Catalogue() : JsonConvert.DeserializeObject<Catalogue>(data.text);
			for (int i = 0; i < s_Catalogue.items.Count; i++)
			{
				s_Catalogue.items[i] = StoreItem(s_Catalogue.items[i].itemId, s_Catalogue.items[i].amount);
			}
			for (int i = 0; i < s_Catalogue.primaryStore.Count; i++)
			{
				msdk_PrimaryStoreItem trade = s_Catalogue.primaryStore[i];
				trade.gettings = trade.gettings.Select(getting => StoreItem(getting.itemId, getting.amount)).ToArray();
				trade.categoryTags = trade.categoryTags ?? new string[0];
				trade.promos = trade.promos ?? new msdk_StorePromo[0];
				trade.args = trade.args ?? new Dictionary<string, string>();
				s_Catalogue.primaryStore[i] = trade;
			}
			for (int i = 0; i < s_Catalogue.secondaryStore.Count; i++)
			{
				msdk_SecondaryStoreItem trade = s_Catalogue.secondaryStore[i];
				trade.gettings = trade.gettings.Select(getting => StoreItem(getting.itemId, getting.amount)).ToArray();
				trade.priceItem = StoreItem(trade.priceItem.itemId, 0);
				trade.categoryTags = trade.categoryTags ?? new string[0];
				trade.promos = trade.promos ?? new msdk_StorePromo[0];
				trade.args = trade.args ?? new Dictionary<string, string>();
				s_Catalogue.secondaryStore[i] = trade;
			}
		}
		return s_Catalogue;
	}
}
