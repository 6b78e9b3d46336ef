/*
 * Popup for buying an inventory slot: a buy button and a cost label.
 */
using GameClient.Localization.UI;
using UnityEngine.UI;

namespace UI.Views
{
    public class BuyInventorySlotPopupView : PopupBaseView
    {
        public Button buyButton;
        public LocalizedText costText;

        public void SetPrice(string price)
        {
            costText.SetTemplateText(price);
        }
    }
}
