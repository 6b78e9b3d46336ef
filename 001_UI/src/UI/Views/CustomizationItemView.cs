/*
 * Drives one entry in a customization list: callers write the item name, equipped state,
 * affordability and a notification flag, and each call toggles or restyles the child objects
 * assigned in the Inspector. The Image on the same object serves as the entry's background and is
 * swapped when the item is equipped.
 */
using UnityEngine;
using GameClient.Localization.UI;
using UI.Style;
using UnityEngine.UI;

namespace UI.Views
{
	[RequireComponent(typeof(Image))]
	public class CustomizationItemView : MonoBehaviour {
		public LocalizedText itemNameText;
		public LocalizedText itemInfoTextEquiped;
		public LocalizedText itemInfoTextUnequiped;
		public Image itemIcon;
		public Image notifyIcon;
		public Button actionButton;
		public LocalizedText actionButtonText;
		public ButtonColorizer actionButtonColorizer;
		public LocalizedText actionButtonCost;
		public GameObject costLabelParent;
		public GameObject equipedParent;
		public Sprite platIcon;
		public Sprite eventPointIcon;
		public Image costImage;
		public Sprite normalBkg;
		public Sprite equipedBkg;
		public GameObject facebookIndicator;

		private Image m_BackgroundImage;

		/// <summary>
		/// NonSerialized keeps this flag out of saved scene or prefab data, so it starts false on
		/// every new instance until a caller sets it.
		/// </summary>
		[System.NonSerialized] public bool isUnlocked;

		public string itemName {
			// Write-only, and the name is upper-cased before it reaches the localized text, so
			// "Red Cap" shows as "RED CAP".
			set { itemNameText.SetTemplateText(value.ToUpper()); }
		}

		/// <summary>
		/// The Image is fetched on first use and cached; RequireComponent ensures that GetComponent
		/// finds one.
		/// </summary>
		private Image background {
			get { 
				if (m_BackgroundImage == null) {
					m_BackgroundImage = GetComponent<Image>();
				}

				return m_BackgroundImage;
			}
		}

		/// <summary>
		/// An equipped item shows its equipped marker instead of the action button, so exactly one
		/// of the two is visible after each call.
		/// </summary>
		public void SetEquiped(bool equiped) {
			equipedParent.SetActive(equiped);
			actionButton.gameObject.SetActive(!equiped);

			// overrideSprite changes what is drawn while the Image's own sprite stays as assigned.
			background.overrideSprite = equiped ? equipedBkg : normalBkg;
		}

		/// <summary>
		/// The button's interactivity and its palette change together, so a disabled button also
		/// looks disabled.
		/// </summary>
		public void SetEnabled(bool canAfford) {
			actionButton.interactable = canAfford;
			actionButtonColorizer.palletKey = canAfford ? ButtonPallet.EKey.Normal : ButtonPallet.EKey.Disabled;
		}

		public void SetNotify(bool show){
			notifyIcon.gameObject.SetActive(show);
		}
	}
}
