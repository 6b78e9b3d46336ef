/*
 * Connects the ad model to a two-step ad dialogue: a query offering a reward for watching an ad,
 * then a claim confirming it. The model's adEvent fills and opens the query, and its claimEvent
 * opens the claim. The view's enable and disable callbacks attach and detach the button listeners,
 * so the buttons act only while the view is active. The player's answer goes back to the model as
 * accepted or declined, and each yes or no is also recorded in telemetry.
 */
using UI.Models;
using UI.Views;
using UnityEngine;
using UnityEngine.Events;

namespace UI.Controllers
{
    public class AdDialogueController
    {    
        /// <summary>
        /// Set from isIdleGoldDoubler whenever a query opens; while it is true, each model update
        /// refreshes the watch button from adLoaded.
        /// </summary>
        private bool m_DoUpdate;
        //View
        private AdDialogueView m_MainView;

        private DataContainer m_DataContainer;
        private AdModel m_AdModel
        {
            get
            {
                return m_DataContainer.adModel;
            }
        }

        private RiftModel m_RiftModel
        {
            get
            {
                return m_DataContainer.riftModel;
            }
        }

        public AdDialogueController(DataContainer dataContainer, AdDialogueView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

			m_MainView.onEnabledCB += OnViewEnabled;
			m_MainView.onDisabledCB += OnViewDisabled;
			
            m_AdModel.adEvent += ShowQueryDialogue;
            m_AdModel.claimEvent += ShowClaimDialogue;
            m_DataContainer.onModelUpdate += UpdateAdwatch;
        }

        void UpdateAdwatch()
        {
            // Both checks are needed: the flag limits refreshing to the idle gold doubler query,
            // and the active check stops refreshing once the query is hidden.
            if(m_DoUpdate && m_MainView.queryView.gameObject.activeSelf)
            {
                m_MainView.UpdateAdWatchButton(m_AdModel.adLoaded);
            }
        }

        public void ShowView()
        {
            m_MainView.gameObject.SetActive(true);
        }

        public void HideView()
        {
            m_MainView.gameObject.SetActive(false);
        }

        public void OnViewEnabled()
        {
            m_MainView.queryView.yesButton.onClick.AddListener(OnYesClicked);
            m_MainView.queryView.noButton.onClick.AddListener(OnNoClicked);
            m_MainView.claimView.claimButton.onClick.AddListener(OnClaimClicked);
        }

        public void OnViewDisabled()
        {
            m_MainView.queryView.yesButton.onClick.RemoveListener(OnYesClicked);
            m_MainView.queryView.noButton.onClick.RemoveListener(OnNoClicked);
            m_MainView.claimView.claimButton.onClick.RemoveListener(OnClaimClicked);
        }

        void OnYesClicked()
        {
            // Accepting needs a network connection and a loaded ad. Otherwise the answer is
            // handled as a no, so the model still gets a decline and telemetry records "NO", and
            // an error popup opens on top.
            if (Application.internetReachability != NetworkReachability.NotReachable && m_AdModel.adLoaded)
            {
                m_DataContainer.telemetryModel.adResult = "YES";
                m_DataContainer.telemetryModel.ElectiveAdvertisement();
                m_MainView.HideQueryDialogue();
                m_AdModel.OnStateAdViewingAccepted(true);
            }
            else
            {
                OnNoClicked();
                m_MainView.adUnavaliableErrorPopupView.OpenPopup();
            }
        }

        void OnNoClicked()
        {
            m_DataContainer.telemetryModel.adResult = "NO";
            m_DataContainer.telemetryModel.ElectiveAdvertisement();
            m_MainView.HideQueryDialogue();
            m_AdModel.OnStateAdViewingAccepted(false);
        }

        void ShowQueryDialogue(string queryDialogText, string queryDialogRewardText, Sprite queryDialogRewardIcon, string claimDialogText, string claimRewardText, Sprite claimDialogRewardIcon, bool isIdleGoldDoubler = false,  bool hasSubString = false, string subString = "" )
        {
            m_MainView.SetDialogData(queryDialogText, queryDialogRewardText, queryDialogRewardIcon, claimDialogText, claimRewardText, claimDialogRewardIcon, m_AdModel.adIsSatyr, isIdleGoldDoubler, hasSubString, subString);
            // Only the idle gold doubler query keeps its watch button tracking adLoaded through
            // UpdateAdwatch.
            m_DoUpdate = isIdleGoldDoubler;
            m_MainView.ResetButtonDelay();
            m_MainView.ShowQueryDialogue();
        }

        void ShowClaimDialogue()
        {
            // Notification registration happens when the claim dialogue opens, before the player
            // confirms the claim.
            MSDK.Notification_Register();
            MSDK.Notification_RegisterForPush();
            m_MainView.ShowClaimDialogue(m_AdModel.adIsSatyr);
        }

        void OnClaimClicked()
        {
            m_MainView.HideClaimDialogue();
            m_AdModel.OnStateClaimConfirmed();
        }
    }
}
