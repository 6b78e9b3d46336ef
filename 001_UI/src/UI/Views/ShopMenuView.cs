/*
 * Builds and manages the shop screen's scrolling list of purchase entries. Init creates the two
 * tracking lists, and it must run first. The Add methods then each instantiate a prefab, fill it
 * from a model entry, parent it under the scroll content and place it at a requested sibling
 * position. The tracking lists let ClearViewItems destroy every spawned entry and let the
 * Set…Enabled methods reach an entry by the order in which it was added. The Position methods
 * reorder fixed scene objects using the same sibling-index scheme.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UI.Models;
using GameClient.Localization.UI;
using ObdeNix;
using Data;

namespace UI.Views
{
	/// <summary>
	/// Creates no entries by itself; a caller drives it through Init, the Add and Position methods,
	/// and ClearViewItems before a rebuild.
	/// </summary>
	public class ShopMenuView : MonoBehaviour
	{
		public Button toggleHeightBtn;
		public LocalizedText removeAdsForeverText;
		public GameObject removeAdsObject;	
		public GameObject outfitSetObject;	
		public GameObject seperatorObject;
		public GameObject restorePurchaseObject;
		public Button restorePurchaseButton;
		//store header 
		public LocalizedText hardCurrencyText;
		public RarityData rarityData;
		//scrollview for store items & container the scrollview will reference
		[SerializeField]
		private RectTransform m_ScrollContentTransform;
		public PrimaryShopItemView m_PrimaryShopItemPrefab;
		public SecondaryShopItemView m_SecondaryItemViewPrefab;
		public SecondaryShopItemView m_SecondaryItemViewNonConsPrefab;
		/// <summary>
		/// Entries appear in the order they were added, not in scroll order. Index 0 is the first
		/// AddPrimaryStoreItem call, even if it was placed at posIndex 5.
		/// </summary>
		private List<PrimaryShopItemView> m_PrimaryStoreItemViews;
		/// <summary>
		/// Holds both consumable and non-consumable entries, interleaved in the order their Add
		/// methods were called.
		/// </summary>
		private List<SecondaryShopItemView> m_SecondaryStoreItemViews;
		/// <summary>
		/// Kept apart from the primary list, so SetPrimaryEnabled indexes never count the unlock
		/// entry. Holds the most recently added unlock entry.
		/// </summary>
		private PrimaryShopItemView m_UnlockPurchaseViewItem;

		public Sprite unlockSlotIcon;
		public List<Sprite> primaryStoreIcons;
		public SingleButtonPopupDialogView noConnectionDialog;
		public FullInventoryPurchaseWarningPopupView fullInventoryPopup;
	
		/// <summary>
		/// The lists are created only when removeAdsForeverText is assigned. Every method below
		/// that touches them expects them to exist.
		/// </summary>
		public void Init()
		{
			if(null == removeAdsForeverText)
			{
				return;
			}
			m_PrimaryStoreItemViews = new List<PrimaryShopItemView>();
			m_SecondaryStoreItemViews = new List<SecondaryShopItemView>();
		}

		public void ShowView()
		{
			this.gameObject.SetActive(true);
		}

		public void HideView()
		{
			this.gameObject.SetActive(false);
		}	

		public void SetHardCurrency(string hardCurrency)
		{
			hardCurrencyText.SetTemplateText(hardCurrency);
		}
		
		/// <summary>
		/// Objects are destroyed first and references dropped after. Clearing the lists also resets
		/// the Set…Enabled indexes to start again from 0.
		/// </summary>
		public void ClearViewItems()
		{
			m_PrimaryStoreItemViews.ForEach((x) => 
			{
				UnityEngine.Object.Destroy(x.gameObject);
			});

			m_SecondaryStoreItemViews.ForEach((x) => 
			{
				UnityEngine.Object.Destroy(x.gameObject);
			});

			if(m_UnlockPurchaseViewItem != null)
			{
				UnityEngine.Object.Destroy(m_UnlockPurchaseViewItem.gameObject);
			}

			m_PrimaryStoreItemViews.Clear();
			m_SecondaryStoreItemViews.Clear();
			m_UnlockPurchaseViewItem = null;
		}

		public PrimaryShopItemView AddUnlockSlotItem(ConsumableMenuModel.UnlockSlotPurchase newItem, int posIndex)
		{
			PrimaryShopItemView newPurchaseItemView = GameObject.Instantiate(m_PrimaryShopItemPrefab);
			newPurchaseItemView.SetPriceString(newItem.price);
			newPurchaseItemView.SetName(newItem.name);
			newPurchaseItemView.SetDescription(newItem.description);
			newPurchaseItemView.SetIcon(unlockSlotIcon);
			newPurchaseItemView.SetButtonText("$[863]");
			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position under the new parent.
			newPurchaseItemView.transform.SetParent(m_ScrollContentTransform, false);
			// posIndex is a sibling index within the scroll content, so it decides where the entry
			// sits relative to other children.
			newPurchaseItemView.transform.SetSiblingIndex(posIndex);
			// Forces unit scale after reparenting so the entry is not shrunk or stretched by the
			// container's layout.
			newPurchaseItemView.transform.localScale = Vector3.one;

			m_UnlockPurchaseViewItem = newPurchaseItemView;
			return newPurchaseItemView;		
		}

		public PrimaryShopItemView AddPrimaryStoreItem(ConsumableMenuModel.HardCurrencyPurchase newItem, int id, int posIndex)
		{
			PrimaryShopItemView newPurchaseItemView = GameObject.Instantiate(m_PrimaryShopItemPrefab);
			newPurchaseItemView.SetPriceString(newItem.price);
			newPurchaseItemView.SetName(newItem.purchaseName);
			newPurchaseItemView.SetDescription(newItem.purchaseDescription);
			// id picks the icon by position in primaryStoreIcons, so it must be below that list's
			// count.
			newPurchaseItemView.SetIcon(primaryStoreIcons[id]);
			newPurchaseItemView.SetButtonText("$[568]");
			// Added before reparenting. The list index becomes the value SetPrimaryEnabled
			// expects.
			m_PrimaryStoreItemViews.Add(newPurchaseItemView);
			newPurchaseItemView.transform.SetParent(m_ScrollContentTransform, false);
			newPurchaseItemView.transform.SetSiblingIndex(posIndex);
			newPurchaseItemView.transform.localScale = Vector3.one;
			return newPurchaseItemView;		
		}

		public SecondaryShopItemView AddSecondaryStoreItem(ConsumableMenuModel.ConsumablePurchase newItem, int posIndex)
		{
			SecondaryShopItemView newPurchaseItemView = GameObject.Instantiate(m_SecondaryItemViewPrefab);
			newPurchaseItemView.SetPriceString(newItem.price.ToString());
			newPurchaseItemView.SetIcon(newItem.consumable.m_ConsumableIcon);
			newPurchaseItemView.SetName(newItem.consumable.m_ConsumableName);
			// false and null request the plain info string. The non-consumable variant passes true
			// and its extra value instead.
			newPurchaseItemView.SetDescription(newItem.consumable.GetFormatedAndLocalizedInfostring(false, null));
			// Only this variant shows a rarity, which is looked up from the consumable's rarity
			// through rarityData.
			newPurchaseItemView.SetRarity(rarityData.GetRarityString(newItem.consumable.m_Rarity));
			m_SecondaryStoreItemViews.Add(newPurchaseItemView);
			newPurchaseItemView.transform.SetParent(m_ScrollContentTransform, false);
			newPurchaseItemView.transform.SetSiblingIndex(posIndex);
			newPurchaseItemView.transform.localScale = Vector3.one;
			return newPurchaseItemView;		
		}

		public SecondaryShopItemView AddSecondaryStoreNonConsItem(ConsumableMenuModel.ConsumablePurchase newItem, int posIndex, string val)
		{
			// Uses the separate non-consumable prefab and skips SetRarity.
			SecondaryShopItemView newPurchaseItemView = GameObject.Instantiate(m_SecondaryItemViewNonConsPrefab);
			newPurchaseItemView.SetPriceString(newItem.price.ToString());
			newPurchaseItemView.SetIcon(newItem.consumable.m_ConsumableIcon);
			newPurchaseItemView.SetName(newItem.consumable.m_ConsumableName);
			// val is passed through to the consumable's info-string formatter along with true.
			newPurchaseItemView.SetDescription(newItem.consumable.GetFormatedAndLocalizedInfostring(true, val));
			m_SecondaryStoreItemViews.Add(newPurchaseItemView);
			newPurchaseItemView.transform.SetParent(m_ScrollContentTransform, false);
			newPurchaseItemView.transform.SetSiblingIndex(posIndex);
			newPurchaseItemView.transform.localScale = Vector3.one;
			return newPurchaseItemView;		
		}

		public void PositionRemoveAdsText(int posIndex)
		{
			removeAdsObject.transform.SetSiblingIndex(posIndex);
		}

		public void PositionOutfitSet(int posIndex)
		{
			outfitSetObject.transform.SetSiblingIndex(posIndex);
		}

		public void PositionSeperatorObj(int posIndex)
		{
			seperatorObject.transform.SetSiblingIndex(posIndex);
		}

		public void PositionRestorePurchaseItem(int posIndex)
		{
			restorePurchaseObject.transform.SetSiblingIndex(posIndex);
		}
		
		/// <summary>
		/// index is the add-order index into the primary list, not the sibling position used when
		/// the entry was placed.
		/// </summary>
		public void SetPrimaryEnabled(int index, bool canAfford)
		{
			m_PrimaryStoreItemViews[index].SetEnabled(canAfford);
		}
		
		/// <summary>
		/// Counts consumable and non-consumable entries together, by add order.
		/// </summary>
		public void SetSecondaryEnabled(int index, bool canAfford)
		{
			m_SecondaryStoreItemViews[index].SetEnabled(canAfford);
		}
	}
}
