/*
 * Displays the sidekick roster. Init spawns one menu entry per sidekick under a container and
 * records each entry's view component. UpdateView writes the header texts and then pushes each
 * sidekick's data to the entry at the same index. Index alignment between the data list and the
 * entry list is the invariant everything relies on: a count mismatch stops the per-entry update,
 * and PlayUnlockEffect uses the same index to reach one entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views
{
	public class SidekickMenuView : MonoBehaviour
	{
		public delegate void HeroCB(int index);
		public delegate void HeroLevelUpCB(int value, int index);
		
		/// <summary>
		/// Model information to populate the view
		/// </summary>
		public class ViewData
		{
			/// <summary>
			/// Converted with ToString in UpdateView.
			/// </summary>
			public int hardCurrency = 0;
			public string denomination = string.Empty;
			public string totalDPS = string.Empty;
			public List<SidekickMenuItemView.ViewData> sidekickViewDataList = new List<SidekickMenuItemView.ViewData>();									  
		}

		public Button closeButton;
		public Button denominationBtn;
		public LocalizedText denominationText;
		public LocalizedText totalDpsText;
		public LocalizedText hardCurrencyText;
		public Transform sidekickContainer;
		public GameObject sidekickItemPrefab;
		public PurchaseVFX purchaseVFX;

		[NonSerialized]
		public List<SidekickMenuItemView> sidekickViewList = new List<SidekickMenuItemView>();

		/// <summary>
		/// If an instance lacks SidekickMenuItemView, it stays in the container but is left out of
		/// the list. Init(5) with one bad instance gives 4 list entries, and UpdateView with 5 data
		/// entries would then refuse to update the entries.
		/// </summary>
		public void Init(int numSidekicks)
		{
			// Initialize sidekick / band member menu items
			GameObject newSidekickMenuItem = null;
			// Replaces the list on each call. Only instances from this call are tracked
			// afterwards.
			sidekickViewList = new List<SidekickMenuItemView>();
			for(int i = 0; i < numSidekicks; ++i)
			{
				newSidekickMenuItem = GameObject.Instantiate(sidekickItemPrefab);
				
				if(null != newSidekickMenuItem)
				{
					newSidekickMenuItem.transform.SetParent(sidekickContainer, false);
					SidekickMenuItemView sidekickItem = newSidekickMenuItem.GetComponent<SidekickMenuItemView>();
					if(null != sidekickItem)
					{
						sidekickViewList.Add(sidekickItem);
					}
					else
					{
						Debug.LogError("No HeroMenuItemView on sidekickItemPrefab");
					}				
				}
				else
				{
					Debug.LogError("Failed to create side kick menu prefab.");
				}
			}
		}
		
		/// <summary>
		/// Shows the view.
		/// </summary>
		/// <returns>Void.</returns>
		public void ShowView()
		{
			this.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Hides the view.
		/// </summary>
		/// <returns>Void.</returns>
		public void HideView()
		{
			this.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Update the Sidekick menu view
		/// </summary>
		/// <returns>Void.</returns>
		public void UpdateView(ViewData viewData)
		{
			// The header texts are set before the count check, so they update even when the
			// entries do not.
			totalDpsText.SetTemplateText(viewData.totalDPS);
			hardCurrencyText.SetTemplateText(viewData.hardCurrency.ToString());
			denominationText.SetTemplateText(viewData.denomination);
			
			if(viewData.sidekickViewDataList.Count != sidekickViewList.Count)
			{
				Debug.LogError("Number of heroes does not match number of hero views");
				
				return;
			}
			
			for(int i = 0; i < viewData.sidekickViewDataList.Count; i++)
			{
				// Null entries are skipped. This covers a listed view whose object was destroyed,
				// which Unity compares as equal to null.
				if(null != sidekickViewList[i])
				{
					sidekickViewList[i].UpdateView(viewData.sidekickViewDataList[i]);
				}
			}
		}

		/// <summary>
		/// id is the position in sidekickViewList, which matches the creation order in Init and the
		/// data order in UpdateView.
		/// </summary>
		public void PlayUnlockEffect(int id)
		{
			sidekickViewList[id].ResetUnlockEffect();
		}
	}
}
