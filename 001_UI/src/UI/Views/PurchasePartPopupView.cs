/*
 * Popup holding a close button and a localized prestige point text, with no behaviour of its own.
 */
using UnityEngine;
using UI.Controllers;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views {
	/// <summary>
	/// Purchase part popup.
	/// </summary>
	public class PurchasePartPopupView : PopupBaseView {
		public Button closeButton;
		public LocalizedText prestigePointText;
	}
}
