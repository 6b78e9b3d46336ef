using UnityEngine;
using UnityEngine.UI;
using UI.Controllers;
using System;

namespace UI.Views {

    public class OptionsMenuView : PopupBaseView {
        public Action updateEveryFrame;
        public Button notificationButton;
        public GameClient.Localization.UI.LocalizedText notificationText;
        public string notificationOnMessage;
        public string notificationOffMessage;
        public Button rateButton;
        public Button androidRateButton;

        // Cloud buttons
        public Button uploadToCloudButton;
        public Button downloadFromCloudButton;

        public Button privacyButton;
        public Button resetSaveButton;
        public Button gameCenterConnectButton;
        public Button gameCenterConnectedButton;
        public Button gameServicesConnectButton;
        public Button gameServicesDisonnectButton;
        public ConfirmationPopupDialogView resetConfirmationView;
        public SingleButtonPopupDialogView restartAfterSaveView;
        public SingleButtonPopupDialogView restartAfterDownloadView;
        public SingleButtonPopupDialogView noInternetConnectionView;
        public SingleButtonPopupDialogView uploadToCloudSuccessfulView;
        public SingleButtonPopupDialogView uploadToCloudUnSuccessfulView;
        public SingleButtonPopupDialogView socialNetworkConnectionUserCancelled;
        public Button contactUsButton;
        public Slider guitarVolumeSlider;
        public Slider bandmateVolumeSlider;
        public Slider sidekickVolumeSlider;

        // Social events
        public string storePage;
        public string rateURL;
        public string privacyURL;
        public string contactUsURL;
		public GameObject otherPlatformParent;
		public GameObject androidPlatformParent;

        private void Start() {
            storePage = "https://play.google.com/";
            rateURL = "store/apps/details?id=com.valdemex.rockgods";

            // Setup the listeners
            downloadFromCloudButton.onClick.AddListener(OnDownloadSave);
            uploadToCloudButton.onClick.AddListener(OnUploadSave);

            noInternetConnectionView.okButton.onClick.AddListener(() => { noInternetConnectionView.ClosePopup(); });
            uploadToCloudSuccessfulView.okButton.onClick.AddListener(() => { uploadToCloudSuccessfulView.ClosePopup(); });
            uploadToCloudUnSuccessfulView.okButton.onClick.AddListener(() => { uploadToCloudUnSuccessfulView.ClosePopup(); });

			#if UNITY_ANDROID
			otherPlatformParent.SetActive(false);
			androidPlatformParent.SetActive(true);
			#else
			otherPlatformParent.SetActive(true);
			androidPlatformParent.SetActive(false);
			#endif

        }

        void Update() {
            if (null != updateEveryFrame) {
                updateEveryFrame();
            }

            if (Input.GetKeyDown(KeyCode.Escape)) {
                ClosePopup();
            }
        }

        void OnDestroy() {
            // Clean up the listeners
            downloadFromCloudButton.onClick.RemoveListener(OnDownloadSave);
        }

        void OnResetSave() {
            resetConfirmationView.OpenPopup();
        }

        void OnResetSaveConfirm() {
            resetConfirmationView.ClosePopup();
            restartAfterSaveView.OpenPopup();
        }

        void OnDownloadSave() {
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                noInternetConnectionView.OpenPopup();
            } else {
                restartAfterDownloadView.OpenPopup();
            }
        }

        void OnUploadSave() {
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                noInternetConnectionView.OpenPopup();
            }
        }

        public void OnUploadSaveComplete(bool UploadSuccessful = false) {
            if (UploadSuccessful) {
                uploadToCloudSuccessfulView.OpenPopup();
            } else {
                uploadToCloudUnSuccessfulView.OpenPopup();
            }
        }

        public void SetGuitarVolumeSlider(float volume) {
            guitarVolumeSlider.value = volume;
        }

        public void SetBandmateVolumeSlider(float volume) {
            bandmateVolumeSlider.value = volume;
        }

        public void SetSidekickVolumeSlider(float volume) {
            sidekickVolumeSlider.value = volume;
        }
    }
}
