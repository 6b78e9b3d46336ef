/*
 * Converts the raw MSDK primary and secondary store listings into one StoreData database. Each
 * trade is built field by field. The items, promos, categories and products a trade points to are
 * created the first time they are seen and stored once in the database's dictionaries, keyed by id
 * (products by product identifier), so later trades reuse the same entries. Category ids come from
 * a static counter that lives on between calls, while a per-call reverse dictionary maps each tag
 * to its id.
 */
using BelroLix.Houston.DataModel;
using static MSDK;
using System;
using System.Collections.Generic;

namespace BelroLix.Houston.Services.Helpers
{
	internal class MSDKStoreServiceHelper
	{
		/// <summary>
		/// Next id for a new category tag: it starts at 200, grows by 2 per new tag and is never
		/// reset, so a tag seen again in a later MakeStoreData call gets a new id rather than its
		/// earlier one.
		/// </summary>
		private static uint s_newCategoryId = 200;

		static public StoreData MakeStoreData(
			DateTime now,
			msdk_PrimaryStoreItem[] primaryStoreItems,
			msdk_SecondaryStoreItem[] secondaryStoreItems )
		{
			StoreData.Database database = new StoreData.Database();
			{
				database.m_itemDict = new Dictionary<uint, StoreData.Item>();
				// Trade ids must be unique within each input array, because Dictionary.Add throws
				// ArgumentException on a repeated id and that aborts the whole build.
				database.m_primaryTradeDict = new Dictionary<uint, StoreData.PrimaryTrade>( primaryStoreItems.Length );
				database.m_secondaryTradeDict = new Dictionary<uint, StoreData.SecondaryTrade>( secondaryStoreItems.Length );
				// Sized by the primary count because each primary trade names at most one product;
				// primaries that share a product identifier share one entry.
				database.m_productDict = new Dictionary<string, StoreData.Product>( primaryStoreItems.Length );
				database.m_promoDict = new Dictionary<uint, StoreData.Promo>();
				database.m_categoryDict = new Dictionary<uint, StoreData.Category>();
			
				// The primary and secondary trades of this call share this tag-to-id lookup, so a
				// tag used by both maps to one category.
				Dictionary<string, uint> categoryReverseDict = new Dictionary<string, uint>();
				
				StoreData.PrimaryTrade trade;
				foreach( msdk_PrimaryStoreItem rawItem in primaryStoreItems )
				{
					trade = new StoreData.PrimaryTrade();
					trade.id = rawItem.itemId;
					trade.icon = rawItem.icon;
					// Trades always get the default date range; only promos carry parsed dates.
					trade.startDate = StoreHelper.k_defaultStartDate;
					trade.endDate = StoreHelper.k_defaultEndDate;
					trade.gettings = CreateItemQuantityList( rawItem.gettings, database.m_itemDict );
					trade.categoryIds = CreateCategoryIdList( rawItem.categoryTags, database.m_categoryDict, categoryReverseDict );
					trade.promoIds = CreatePromoIdList( rawItem.promos, database.m_promoDict );
					trade.args = CreateTradeArgsDictionary( rawItem.args );
					// The trade keeps only the product identifier; EnsureProduct records the
					// product's details in the product dictionary under that identifier.
					trade.productId = rawItem.storePack.m_productIdentifier;
					EnsureProduct( rawItem.storePack, database.m_productDict );
					database.m_primaryTradeDict.Add( trade.id, trade );
				}
				
				StoreData.SecondaryTrade secondaryTrade;
				foreach( msdk_SecondaryStoreItem rawItem in secondaryStoreItems )
				{
					secondaryTrade = new StoreData.SecondaryTrade();
					secondaryTrade.id = rawItem.itemId;
					secondaryTrade.icon = rawItem.icon;
					secondaryTrade.startDate = StoreHelper.k_defaultStartDate;
					secondaryTrade.endDate = StoreHelper.k_defaultEndDate;
					secondaryTrade.gettings = CreateItemQuantityList( rawItem.gettings, database.m_itemDict );
					secondaryTrade.categoryIds = CreateCategoryIdList( rawItem.categoryTags, database.m_categoryDict, categoryReverseDict );
					secondaryTrade.promoIds = CreatePromoIdList( rawItem.promos, database.m_promoDict );
					secondaryTrade.args = CreateTradeArgsDictionary( rawItem.args );
					// The price is a single item quantity: the price item's id paired with
					// priceAmount.
					secondaryTrade.cost = new StoreData.ItemQuantity( rawItem.priceItem.itemId, rawItem.priceAmount );
					database.m_secondaryTradeDict.Add( secondaryTrade.id, secondaryTrade );
				}
			}

			return new StoreData( database );
		}

		private static List<uint> CreatePromoIdList( msdk_StorePromo[] rawPromos, Dictionary<uint, StoreData.Promo> promoDict )
		{
			List<uint> promoIds = new List<uint>( rawPromos.Length );
			foreach ( msdk_StorePromo rawPromo in rawPromos )
			{
				StoreData.Promo promo;
				// The first promo seen with an id fixes its dates, description and percentages;
				// later entries with that id only add the id to this trade's list.
				if( !promoDict.TryGetValue( rawPromo.promoId, out promo ) )
				{
					promo = new StoreData.Promo();
					promo.id = rawPromo.promoId;
					// Dates that ParseDateWithFallback cannot parse take the default start and end
					// dates.
					promo.startDate = StoreHelper.ParseDateWithFallback( rawPromo.startDate, StoreHelper.k_defaultStartDate );
					promo.endDate = StoreHelper.ParseDateWithFallback( rawPromo.endDate, StoreHelper.k_defaultEndDate );
					promo.description = rawPromo.description;
					promo.percentageBonus = rawPromo.percentageBonus;
					promo.percentageRebate = rawPromo.percentageRebate;
					promoDict.Add( promo.id, promo );
				}
				promoIds.Add( promo.id );
			}
			return promoIds;
		}

		private static List<uint> CreateCategoryIdList( string[] categoryTags, Dictionary<uint, StoreData.Category> categoryDict, Dictionary<string, uint> categoryReverseDict )
		{
			List< uint > categoryIds = new List<uint>( categoryTags.Length );
			foreach( var tag in categoryTags )
			{
				uint categoryId;
				if( !categoryReverseDict.TryGetValue( tag, out categoryId ) )
				{
					// Example: with the counter at 200, tags "A", "B", "A" yield ids 200, 202,
					// 200, and the counter ends at 204.
					categoryId = s_newCategoryId;
					s_newCategoryId += 2;
					
					StoreData.Category category = new StoreData.Category();
					category.id = categoryId;
					category.categoryName = tag;
					// tradeIds starts empty and is not filled here.
					category.tradeIds = new HashSet<uint>();
					
					categoryDict.Add( categoryId, category );
					categoryReverseDict.Add( tag, categoryId );
				}
				
				categoryIds.Add( categoryId );
			}

			return categoryIds;
		}

		private static List<StoreData.ItemQuantity> CreateItemQuantityList( msdk_StoreItem[] rawStoreItems, Dictionary<uint, StoreData.Item> itemDict )
		{
			List<StoreData.ItemQuantity> itemQuantities = new List<StoreData.ItemQuantity>( rawStoreItems.Length );
			for( int i = 0; i < rawStoreItems.Length; ++i )
			{
				StoreData.Item item = EnsureItem( ref rawStoreItems[ i ], itemDict );
				// Each quantity takes its amount from its own raw entry, even when the item's
				// title and description came from an earlier entry with the same id.
				itemQuantities.Add( new StoreData.ItemQuantity( item.id, rawStoreItems[i].amount ) );
			}
			return itemQuantities;
		}

		private static StoreData.Item EnsureItem( ref msdk_StoreItem rawStoreItem, Dictionary<uint, StoreData.Item> itemDict )
		{
			StoreData.Item item;
			if( !itemDict.TryGetValue( rawStoreItem.itemId, out item ) )
			{
				item = new StoreData.Item();
				item.id = rawStoreItem.itemId;
				item.title = rawStoreItem.title;
				item.description = rawStoreItem.description;
				item.paramDict = rawStoreItem.args;
				itemDict.Add( item.id, item );
			}
			return item;
		}

		private static StoreData.Product EnsureProduct( msdk_IAPProduct rawProduct, Dictionary<string, StoreData.Product> productDict )
		{
			StoreData.Product product;
			if( !productDict.TryGetValue( rawProduct.m_productIdentifier, out product ) )
			{
				product = new StoreData.Product();
				product.productId = rawProduct.m_productIdentifier;
				product.type = DecodeProductType( rawProduct.m_productType );
				product.localizedTitle = rawProduct.m_localizedTitle;
				product.localizedDescription = rawProduct.m_localizedDescription;
				product.price = rawProduct.m_price;
				product.formattedPrice = rawProduct.m_formattedPrice;
				productDict.Add( product.productId, product );
			}
			return product;
		}
		
		private static Dictionary<string,string> CreateTradeArgsDictionary( Dictionary<string, string> rawArgs )
		{
			// Only the values of the raw args are passed to StoreHelper, so the raw keys play no
			// part in the result.
			return StoreHelper.CreateArgumentDictionary( rawArgs.Values );
		}

		private static StoreData.EProductType DecodeProductType( msdk_ProductType productType )
		{
			// Only CONSUMABLE maps to Consumable; every other product type becomes Permanent.
			switch( productType )
			{
				case msdk_ProductType.CONSUMABLE: return StoreData.EProductType.Consumable;
				default: return StoreData.EProductType.Permanent;
			}
		}
	}
}
