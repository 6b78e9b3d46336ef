using System;
using System.Collections.Generic;

namespace BelroLix.Houston.DataModel
{
    /// <summary>
    /// The store catalogue as the game reads it: items, the trades that give them (primary trades
    /// are paid with real money, secondary ones with an item), promos, products and categories,
    /// each kept by id.
    /// </summary>
    public class StoreData
    {
        public enum EProductType
        {
            Consumable,
            Permanent
        }

        public class Database
        {
            public Dictionary<uint, Item> m_itemDict;
            public Dictionary<uint, PrimaryTrade> m_primaryTradeDict;
            public Dictionary<uint, SecondaryTrade> m_secondaryTradeDict;
            public Dictionary<string, Product> m_productDict;
            public Dictionary<uint, Promo> m_promoDict;
            public Dictionary<uint, Category> m_categoryDict;
        }

        public class Item
        {
            public uint id;
            public string title;
            public string description;
            public Dictionary<string, string> paramDict;
        }

        public struct ItemQuantity
        {
            public uint itemId;
            public uint quantity;

            public ItemQuantity(uint itemId, uint quantity)
            {
                this.itemId = itemId;
                this.quantity = quantity;
            }
        }

        /// <summary>
        /// What both kinds of trade hold: the items it gives, when it is on sale, its categories and promos.
        /// </summary>
        public class Trade
        {
            public uint id;
            public string icon;
            public DateTime startDate;
            public DateTime endDate;
            public List<ItemQuantity> gettings;
            public List<uint> categoryIds;
            public List<uint> promoIds;
            public Dictionary<string, string> args;
        }

        public class PrimaryTrade : Trade
        {
            public string productId;
        }

        public class SecondaryTrade : Trade
        {
            public ItemQuantity cost;
        }

        public class Promo
        {
            public uint id;
            public DateTime startDate;
            public DateTime endDate;
            public string description;
            public float percentageBonus;
            public float percentageRebate;
        }

        public class Category
        {
            public uint id;
            public string categoryName;
            public HashSet<uint> tradeIds;
        }

        public class Product
        {
            public string productId;
            public EProductType type;
            public string localizedTitle;
            public string localizedDescription;
            public string price;
            public string formattedPrice;
        }

        public Database database;

        public StoreData(Database database)
        {
            this.database = database;
        }
    }
}
