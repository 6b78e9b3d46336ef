namespace BelroLix.Houston.DataModel
{
	/// <summary>
	/// The dynamic store document: the items, the trades paid with real money (by product id) and
	/// those paid with an item, each trade with its dates ("yyyy-MM-dd HH:mm:ss"), game versions
	/// and "name=value" arguments.
	/// </summary>
	public class JsonStoreData
	{
		public Item[] items;
		public Trade[] primaryTrades;
		public Trade[] secondaryTrades;

		public class Item
		{
			public uint id;
			public string title;
			public string description;
			public string[] args;
		}

		public class ItemQuantity
		{
			public uint itemId;
			public uint quantity;
		}

		public class Trade
		{
			public uint id;
			public string icon;
			public string startDate;
			public string endDate;
			public string minVersion;
			public string maxVersion;
			public ItemQuantity[] gettings;
			public ItemQuantity cost;
			public string productId;
			public string[] args;
		}
	}
}
