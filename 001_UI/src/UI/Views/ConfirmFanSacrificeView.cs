/*
 * Confirmation popup for spending fans on a perk. It fills the body text from a purchase or an
 * upgrade template.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization;
using GameClient.Localization.UI;
using HfxLocalization.UI;

namespace UI.Views
{
    public class ConfirmFanSacrificeView : PopupBaseView
    {
        public LocalizedText bodyText;
        public Button confirmButton;
        public Button cancelButton;

        [Multiline]
        public string purchaseMessage;
        [Multiline]
        public string upgradeMessage;

        public void SetPurchaseMessage(string perkName, string cost)
        {
            // The template's placeholders are expanded first; then {0} receives the perk name and
            // {1} the cost. A template index above 1 makes string.Format throw FormatException.
            bodyText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(purchaseMessage), perkName, cost));
        }

        public void SetUpgradeMessage(string perkName, string cost)
        {
            bodyText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(upgradeMessage), perkName, cost));
        }
    }
}
