/*
 * The popup is shown only until the player accepts it once. Acceptance is stored in PlayerPrefs,
 * and either path hides the popup and starts the loading screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UI.Controllers;

namespace UI.Views {
	/// <summary>
	/// Shows the privacy policy on first run.
	/// </summary>
	public class PrivacyPolicyPopupView : MonoBehaviour {

		public LoadingScreen loadScreen;
		public Button privacyPolicyButton;
		public Button continueButton;
		public string privacyPolicyLink;
		private string privacyPopupKey = "privacy_popup_key";

		private void Start() {
			// Only the presence of the key is checked, not its stored value, so a returning player
			// skips the popup and no button listeners are added.
			if( PlayerPrefs.HasKey( privacyPopupKey ) ) {
				Cleanup();
			} else {
				privacyPolicyButton.onClick.AddListener(PolicyClicked);
				continueButton.onClick.AddListener(ContinueClicked);
			}
		}

		private void PolicyClicked() {
			Application.OpenURL(privacyPolicyLink);
		}

		private void ContinueClicked() {
			PlayerPrefs.SetInt(privacyPopupKey, 1);
			Cleanup();
		}

		/// <summary>
		/// Loading starts only after this popup is skipped or dismissed.
		/// </summary>
		private void Cleanup() {
			loadScreen.StartLoading();
			gameObject.SetActive(false);
		}
	}
}
