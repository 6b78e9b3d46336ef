/*
 * Shop row for a perk, holding name, damage, info and cost texts.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;
using UI.Style;

namespace UI.Views {

    public class PurchasePerkItemView : MonoBehaviour {

        public Button purchaseButton;

        public ButtonColorizer purchaseButtonColorizer;
        public LocalizedText purchaseCostText;
        public LocalizedText itemNameText;
        public LocalizedText damageText;
        public LocalizedText infoText;

        /// <summary>
        /// Ties the button's interactable state to affordability and switches its palette between
        /// positive and negative.
        /// </summary>
        public void SetEnabled(bool canAfford) {
            purchaseButton.interactable = canAfford;
            purchaseButtonColorizer.palletKey = canAfford ? ButtonPallet.EKey.Positive : ButtonPallet.EKey.Negative;
        }
    }
}
