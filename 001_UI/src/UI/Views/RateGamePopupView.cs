/*
 * Popup with confirm and decline buttons whose click events are exposed so that other code can
 * attach listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UI.Controllers;

namespace UI.Views {
	/// <summary>
	/// Rate game popup view.
	/// </summary>
	public class RateGamePopupView : PopupBaseView {
		public Button confirmButton;
		public Button declineButton;

		// Social events
		public string storePage;
		public string rateURL;

		public Button.ButtonClickedEvent declineClickEvent {
			get { return declineButton.onClick; }
		}
		
		public Button.ButtonClickedEvent confirmClickEvent {
			get { return confirmButton.onClick; }
		}

		/// <summary>
		/// Values set in the inspector for these two fields are replaced here when the popup
		/// starts.
		/// </summary>
		private void Start() {
			storePage = "https://play.google.com/";
			rateURL = "store/apps/details?id=com.valdemex.rockgods";
		}
	}
}
