/*
 * Opens the platform leaderboard when its button is clicked, after making sure the social network
 * is connected and the player's best level is published. The chain is asynchronous: a cancelled
 * connection shows one popup and a failed connection shows the no-internet popup. A successful
 * connection publishes telemetryModel.maxMap under the highest-level key before showing the board.
 */
using UnityEngine.Events;

using UI.Models;

using Assets.Scripts.Online.Controllers;
using UI.Views;

using BelroLix.Houston.Services;

namespace UI.Controllers
{
	public class LeaderboardController
	{
		DataContainer m_DataContainer;
		IOnlineController m_OnlineService;
		LeaderboardView m_View;
		int m_PlayerRank;

		public LeaderboardController(DataContainer dataContainer, LeaderboardView view, IOnlineController onlineServices)
		{
			m_DataContainer = dataContainer;
			m_View = view;
			m_OnlineService = onlineServices;

			m_View.leaderboardButton.onClick.AddListener(OnLeaderboardButtonClicked);
			// These OK handlers only close their own popups and are registered once, here.
			m_View.SocialNetworkConnectionUserCancelled.okButton.onClick.AddListener(()=>{
				m_View.SocialNetworkConnectionUserCancelled.ClosePopup();
			});
			m_View.NoInternetConnection.okButton.onClick.AddListener(() => {
				m_View.NoInternetConnection.ClosePopup();
			});
		}

		void OnLeaderboardButtonClicked()
		{
			// Any status other than eNetworkConnectionCanceled goes on to a connection attempt.
			m_OnlineService.GetSocialNetworkConnectionStatus((AsynCallStatus status)=>{
				if (status == AsynCallStatus.eNetworkConnectionCanceled) {
					m_View.SocialNetworkConnectionUserCancelled.OpenPopup();
				} else {
                    m_OnlineService.ConnectSocialNetwork(false, (AsynCallStatus connectionStatus) =>
                    {
                        if (connectionStatus == AsynCallStatus.eSuccess)
                        {
                            m_OnlineService.PublishRecordOnStoreLeaderboard((AsynCallStatus publishStatus) =>
                            {
                                // Runs whatever publishStatus reports, so the board opens even
                                // when publishing did not succeed.
                                m_OnlineService.ShowNetworkLeaderboard(m_OnlineService.GetHighestLevelReachedKey());
                            }, m_OnlineService.GetHighestLevelReachedKey(), m_DataContainer.telemetryModel.maxMap.ToString());
                        } else
                        {
                            m_View.NoInternetConnection.OpenPopup();
                        }
                    });

                }
			});
		}

	}
}
