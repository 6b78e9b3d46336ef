/*
 * Fills in one shop entry with price, icon, name, description and rarity text, and enables or
 * disables its purchase button.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;
using UI.Style;

namespace UI.Views {

    public class SecondaryShopItemView : MonoBehaviour {

        public Button purchaseButton;

        public ButtonColorizer purchaseButtonColorizer;

        public Image itemImage;

        public LocalizedText costText;
        public LocalizedText itemName;
        public LocalizedText itemDescription;
        public LocalizedText rarityText;

        public void SetPriceString(string priceString) {
            costText.SetTemplateText(priceString);
        }

        public void SetIcon(Sprite icon) {
            itemImage.sprite = icon;
        }

        /// <summary>
        /// Unlike the primary shop entry, the name is used as given, brackets included.
        /// </summary>
        public void SetName(string nameString) {
            itemName.SetTemplateText(nameString);
        }

        public void SetDescription(string description) {
            itemDescription.SetTemplateText(description);
        }

        public void SetRarity(string rarity)
        {
            rarityText.SetTemplateText(rarity);
        }

        /// <summary>
        /// Interactable state and button colour always change together, so the look matches whether
        /// the item can be bought.
        /// </summary>
        public void SetEnabled(bool canAfford) {
            purchaseButton.interactable = canAfford;
            purchaseButtonColorizer.palletKey = canAfford ? ButtonPallet.EKey.Positive : ButtonPallet.EKey.Negative;
        }
    }
}
