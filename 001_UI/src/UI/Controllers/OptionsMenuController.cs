/*
 * Binds the options screen to the options model, the audio view and the online service. The
 * constructor first seeds the audio view and the three volume sliders from the stored model
 * values. It then wires the buttons and sliders, so user input flows from the view to a handler
 * and on to the model and audio. The notification label is refreshed on each onNotificationChange.
 * The connect/disconnect pair is refreshed once at construction and again on each updateEveryFrame
 * tick. Cloud upload and download go through OnlineServiceFacade.instance and only start when the
 * device reports some internet reachability.
 */
using Assets.Scripts.Online.Controllers;
using BelroLix.Houston.Services;
using UI.Models;
using UI.Views;
using UnityEngine;
using Assets.Scripts;
using ObdeNix;

namespace UI.Controllers
{
    public class OptionsMenuController
    {
        private DataContainer m_DataContainer;
		private OptionsMenuView m_MainView;
        private AudioView m_AudioView;
        private IOnlineController m_OnlineService;


        public OptionsMenuController(DataContainer dataContainer, OptionsMenuView view, AudioView audio, IOnlineController onlineService)
        {
            m_MainView = view;
            m_AudioView = audio;
            
            m_DataContainer = dataContainer;
            m_OnlineService = onlineService;
            // Audio levels come from the model first, so playback matches the stored settings
            // before the user touches a slider.
            m_AudioView.guitarVolume = m_DataContainer.optionsModel.guitarVolume;
            m_AudioView.bandVolume = m_DataContainer.optionsModel.bandVolume;
            m_AudioView.sidekickVolume = m_DataContainer.optionsModel.sidekickVolume;
            // The slider listeners are added further down, after this seeding, so setting the
            // sliders here cannot call the volume setters to write the same values back.
            m_MainView.SetGuitarVolumeSlider(
                m_DataContainer.optionsModel.guitarVolume);
            m_MainView.SetBandmateVolumeSlider(
                m_DataContainer.optionsModel.bandVolume);
            m_MainView.SetSidekickVolumeSlider(
                m_DataContainer.optionsModel.sidekickVolume);

            // The store link is the view's storePage string followed directly by rateURL; see
            // OpenStorePage.
            m_MainView.androidRateButton.onClick.AddListener(
                delegate
                {
                    OpenStorePage(m_MainView.storePage, m_MainView.rateURL);
                }
            );

            m_MainView.uploadToCloudButton.onClick.AddListener(
                delegate
                {
                    UploadToCloud();
                }
            );

            // A download starts only when the user presses OK on the restart-after-download popup,
            // not from a button of its own.
            m_MainView.restartAfterDownloadView.okButton.onClick.AddListener(
                delegate
                {
                    DownloadFromCloud();
                }
            );

            // A connect attempt reports back through OnConnectSocialNetworkComplete, while the
            // button swap itself happens in UpdateSocialNetworkButtons.
            m_MainView.gameServicesConnectButton.onClick.AddListener(
                delegate
                {
                    m_OnlineService.ConnectSocialNetwork(false, OnConnectSocialNetworkComplete);
                }
            );

            m_MainView.gameServicesDisonnectButton.onClick.AddListener(
                delegate
                {
                    m_OnlineService.DisconnectSocialNetwork();
                }
            );

            m_MainView.privacyButton.onClick.AddListener(
                delegate
                {
                    OpenHyperlink(m_MainView.privacyURL);
                }
            );

            m_MainView.contactUsButton.onClick.AddListener(
                delegate
                {
                    OpenHyperlink(m_MainView.contactUsURL);
                }
            );

            // The slider's float argument is ignored, because each handler rereads slider.value,
            // which holds the same number.
            m_MainView.guitarVolumeSlider.onValueChanged.AddListener(
                delegate(float value)
                {
                    SetGuitarVolume();
                }
            );

            m_MainView.bandmateVolumeSlider.onValueChanged.AddListener(
                delegate(float value)
                {
                    SetBandmateVolume();
                }
            );

            m_MainView.sidekickVolumeSlider.onValueChanged.AddListener(
                delegate(float value)
                {
                    SetSidekickVolume();
                }
            );

            m_MainView.socialNetworkConnectionUserCancelled.okButton.onClick.AddListener(
                delegate
                {
                    m_MainView.socialNetworkConnectionUserCancelled.ClosePopup();
                }
            );

			// contactUsButton now has two listeners, so one click both opens the contact link and
			// calls the telemetry model's CustomerSupport.
			m_MainView.contactUsButton.onClick.AddListener (
				m_DataContainer.telemetryModel.CustomerSupport);
            // Hiding deactivates the whole view GameObject, and nothing in this class reactivates
            // it.
            m_DataContainer.optionsModel.onHideMenu += () =>
            {
                m_MainView.gameObject.SetActive(false);
            };

            m_MainView.notificationButton.onClick.AddListener(
                ToggleNotification);

            m_DataContainer.optionsModel.onNotificationChange += UpdateNotificationText;
            
            // Called once directly because the event subscription only covers later changes to the
            // flag.
            UpdateNotificationText();

            UpdateSocialNetworkButtons();
            // This polls each time the view raises updateEveryFrame, so the buttons follow
            // connections made or dropped elsewhere. Each poll is a new status request to the
            // online service.
            m_MainView.updateEveryFrame += UpdateSocialNetworkButtons;
        }

        private void UpdateSocialNetworkButtons()
        {
            m_OnlineService.GetSocialNetworkConnectionStatus(
			(status) =>
			{
				// Only SUCCESS counts as connected; any other status, errors included, shows the
				// connect button and hides the disconnect one.
				if (status == AsynCallStatus.SUCCESS)
				{
					m_MainView.gameServicesConnectButton.gameObject.SetActive(false);
					m_MainView.gameServicesDisonnectButton.gameObject.SetActive(true);
				}
				else
				{
					m_MainView.gameServicesConnectButton.gameObject.SetActive(true);
					m_MainView.gameServicesDisonnectButton.gameObject.SetActive(false);
				}
			});
        }

		private void ConnectSocialNetwork()
		{
			m_OnlineService.GetSocialNetworkConnectionStatus(
				(status) =>
			    {
					if (status != AsynCallStatus.ERROR_SOCIAL_NW_AUTHENTICATION_FAILED_NETWORK)
					{
						m_OnlineService.ConnectSocialNetwork(false);
					}
			    });
		}

        /// <summary>
        /// A connection the player cancelled is told by its popup.
        /// </summary>
        private void OnConnectSocialNetworkComplete(AsynCallStatus status)
        {
            // Other statuses are ignored here; the connected state shows up through the per-frame
            // button refresh.
            if (status == AsynCallStatus.eNetworkConnectionCanceled)
            {
                m_MainView.socialNetworkConnectionUserCancelled.OpenPopup();
            }
        }

        private void UploadToCloud()
        {
            // Without reachability the call is skipped silently, so OnUploadSaveComplete is not
            // called and the view gets no result.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                OnlineServiceFacade.instance.UploadGameSaveDataToCloud(
                    (status) =>
                {
                    OnUploadToCloudComplete(status);
                });
            }
        }

        private void OnUploadToCloudComplete(AsynCallStatus status)
        {
            // Reduces the status to a bool: SUCCESS gives true and every other status gives false.
            m_MainView.OnUploadSaveComplete(status == AsynCallStatus.SUCCESS);
        }

        private void DownloadFromCloud()
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // No completion callback is passed, so this controller sees no result of the
                // fetch.
                OnlineServiceFacade.instance.FetchGameSaveDataFromCloud();
            }
        }

        private void OpenHyperlink(string hyplink)
        {
			// A null link returns early instead of being handed to Application.OpenURL.
			if (hyplink == null)
			{
				return;
			}

            Application.OpenURL(hyplink);
        }

        private void OpenStorePage(string storeDomain, string hyplink)
        {
            // Plain concatenation with no separator added, so the two parts must already join into
            // a complete address.
            Application.OpenURL(storeDomain + hyplink);
        }

        private void ResetSave()
        {
            OnlineServiceFacade.instance.ResetSaveData();
        }

        private void SetGuitarVolume()
        {
            // The audio view and the model get the same value, keeping live playback and the
            // stored setting in step. The bandmate and sidekick setters follow the same pattern.
            m_AudioView.guitarVolume = m_MainView.guitarVolumeSlider.value;
            m_DataContainer.optionsModel.guitarVolume = m_MainView.guitarVolumeSlider.value;
        }

        private void SetBandmateVolume()
        {
            m_AudioView.bandVolume = m_MainView.bandmateVolumeSlider.value;
            m_DataContainer.optionsModel.bandVolume = m_MainView.bandmateVolumeSlider.value;
        }

        private void SetSidekickVolume()
        {
            m_AudioView.sidekickVolume = m_MainView.sidekickVolumeSlider.value;
            m_DataContainer.optionsModel.sidekickVolume = m_MainView.sidekickVolumeSlider.value;
        }

        private void ToggleNotification()
        {
            // This only flips the model flag; the label changes through the onNotificationChange
            // subscription to UpdateNotificationText.
            if (m_DataContainer.optionsModel.notificationsEnabled)
            {
                m_DataContainer.optionsModel.notificationsEnabled = false;
            }
            else
            {
                m_DataContainer.optionsModel.notificationsEnabled = true;
            }
        }

        private void UpdateNotificationText()
        {
            if (m_DataContainer.optionsModel.notificationsEnabled)
            {
                m_MainView.notificationText.SetTemplateText(m_MainView.notificationOnMessage);
            }
            else
            {
                m_MainView.notificationText.SetTemplateText(m_MainView.notificationOffMessage);
            }
        }
    }
}
