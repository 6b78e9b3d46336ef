/*
 * Fills in one shop entry: price, icon, name, button label and description go into localized text
 * and image fields. The purchase button is made clickable or not, and recoloured, depending on
 * whether the item can be afforded.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;
using UI.Style;

namespace UI.Views {

    public class PrimaryShopItemView : MonoBehaviour {

        public Button purchaseButton;

        public ButtonColorizer purchaseButtonColorizer;

        public Image itemImage;

        public LocalizedText costText;
        public LocalizedText itemName;
        public LocalizedText itemDescription;
        public LocalizedText purchaseButtonText;

        public void SetPriceString(string priceString) {
            costText.SetTemplateText(priceString);
        }

        public void SetIcon(Sprite icon) {
            itemImage.sprite = icon;
        }

        public void SetName(string nameString)
        {
            // Strip (x gems) from ID_SHOP_PRIM_ITEMX_NAME
            int position = nameString.IndexOf('(');
            if (position != -1)
            {
                nameString = nameString.Substring(0, position - 1);
            }
            itemName.SetTemplateText(nameString);

        }

        public void SetButtonText(string buttonText)
        {
            purchaseButtonText.SetTemplateText(buttonText);
        }

        public void SetDescription(string description) {
            itemDescription.SetTemplateText(description);
        }

        /// <summary>
        /// The colour is set together with interactable, so a button that cannot be clicked also
        /// shows the negative palette.
        /// </summary>
        public void SetEnabled(bool canAfford) {
            purchaseButton.interactable = canAfford;
            purchaseButtonColorizer.palletKey = canAfford ? ButtonPallet.EKey.Positive : ButtonPallet.EKey.Negative;
        }
    }
}
