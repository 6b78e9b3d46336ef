/*
 * A warning popup that holds title, body and confirm/cancel references for callers to fill.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class FullInventoryPurchaseWarningPopupView : PopupBaseView {

		public LocalizedText title;
		public LocalizedText bodyText;
		public Button confirmButton;
		public Button cancelButton;
	}
}
