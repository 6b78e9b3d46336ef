/*
 * Popup that lets the player pay for a perk upgrade either with fans or with HC. The message and
 * the two cost labels are filled in, and each payment button is enabled on its own.
 */
using UnityEngine;
using UI.Controllers;
using GameClient.Localization.UI;
using UnityEngine.UI;
using UI.Style;

namespace UI.Views {
	/// <summary>
	/// Select fan or HC sacrifice view.
	/// </summary>
	public class SelectFanOrHCSacrificeView : PopupBaseView {

		public LocalizedText bodyText;
		public Button fanSacrifice;
		public ButtonColorizer fanSacrificeBtnColorizer;
		public LocalizedText fanCount;
		public Button hcPurchase;
		public ButtonColorizer hcPurchaseBtnColorizer;
		public LocalizedText hcNeeded;
        public Button cancelCross;
		
		[Multiline]
		public string upgradeMessage;

		/// <summary>
		/// The upgradeMessage template goes through ExpandLocPlaceholders and is then formatted
		/// with {0} as the perk name, {1} the fan cost and {2} the HC cost. The same cost strings
		/// also fill the two button labels.
		/// </summary>
		public void SetUpgradeMessage(string perkName, string costFan, string costHC) {
			bodyText.SetTemplateText(string.Format(HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(upgradeMessage), perkName, costFan, costHC));
			fanCount.SetTemplateText(costFan);
			hcNeeded.SetTemplateText(costHC);
		}

		/// <summary>
		/// Each option is set on its own, so one can be usable while the other is greyed out with
		/// the negative palette.
		/// </summary>
		public void SetEnabled(bool canAffordHC, bool canAffordFans) {
			
			fanSacrifice.interactable = canAffordFans;
			fanSacrificeBtnColorizer.palletKey = canAffordFans ? ButtonPallet.EKey.Positive : ButtonPallet.EKey.Negative;
			
			hcPurchase.interactable = canAffordHC;
			hcPurchaseBtnColorizer.palletKey = canAffordHC ? ButtonPallet.EKey.Positive : ButtonPallet.EKey.Negative;
		}
	}
}
