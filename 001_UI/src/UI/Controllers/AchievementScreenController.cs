using System.Collections.Generic;
using Assets.Scripts.Online.Controllers;
using BelroLix.Houston.Services;
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    /// <summary>
    /// The achievement screen: one row per achievement, kept current as its stat grows, whose
    /// button claims the reward of a reached level. The screen's achievement button opens the game
    /// service's own achievements once the player is connected to it.
    /// </summary>
    public class AchievementScreenController
    {
        public delegate void OnButtonClickedCallback(int id);

        private AchievementScreenView m_MainView;
        private DataContainer m_DataContainer;
        private IOnlineController m_OnlineService;

        private List<AchievementModel> m_AchievementModelList { get { return m_DataContainer.achievementModelList; } }
        private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

        /// <summary>
        /// Rows are added in the model list's order, so a row's id is its achievement's index.
        /// Each achievement's stat must be one of the tracked stats (DataContainer.statTrackingData).
        /// </summary>
        public AchievementScreenController(DataContainer dataContainer, AchievementScreenView view, IOnlineController onlineService)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;
            m_OnlineService = onlineService;

            for (int i = 0; i < m_AchievementModelList.Count; i++)
            {
                AchievementModel model = m_AchievementModelList[i];
                m_MainView.AddItem(ModelToView(model), OnButtonClicked);

                int index = i;
                model.onRewardClaimed += UpdateItem;
                m_StatTrackingModel.callbackTable[model.achievementData.statType] += (statValue) => { UpdateItem(index); };
            }

            m_MainView.m_AchievementButton.onClick.AddListener(OnAchievementButtonClicked);
            m_MainView.m_SocialNetworkConnectionUserCancelled.okButton.onClick.AddListener(() =>
            {
                m_MainView.m_SocialNetworkConnectionUserCancelled.ClosePopup();
            });
            m_MainView.m_NoInternetConnection.okButton.onClick.AddListener(() =>
            {
                m_MainView.m_NoInternetConnection.ClosePopup();
            });
        }

        private void OnButtonClicked(int id)
        {
            m_AchievementModelList[id].ClaimReward();
        }

        private void UpdateItem(int id)
        {
            m_MainView.UpdateItem(id, ModelToView(m_AchievementModelList[id]));
        }

        private static AchievementItemViewData ModelToView(AchievementModel model)
        {
            AchievementItemViewData data = new AchievementItemViewData();
            data.description = model.description;
            data.level = model.level;
            data.numLevels = model.numLevels;
            data.progress = model.progress;
            data.threshold = model.threshold;
            data.thresholdMet = model.thresholdMet;
            data.rewardAmount = model.rewardAmount;
            return data;
        }

        /// <summary>
        /// A cancelled connection only shows a notice; otherwise a connection is made, and any
        /// status but success reads as no internet.
        /// </summary>
        private void OnAchievementButtonClicked()
        {
            m_OnlineService.GetSocialNetworkConnectionStatus((AsynCallStatus status) =>
            {
                if (status == AsynCallStatus.eNetworkConnectionCanceled)
                {
                    m_MainView.m_SocialNetworkConnectionUserCancelled.OpenPopup();
                }
                else
                {
                    m_OnlineService.ConnectSocialNetwork(false, (AsynCallStatus connectionStatus) =>
                    {
                        if (connectionStatus == AsynCallStatus.eSuccess)
                        {
                            m_OnlineService.ShowNetworkAchievements();
                        }
                        else
                        {
                            m_MainView.m_NoInternetConnection.OpenPopup();
                        }
                    });
                }
            });
        }
    }
}
