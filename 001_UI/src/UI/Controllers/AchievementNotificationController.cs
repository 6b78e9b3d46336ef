using System.Collections.Generic;
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    /// <summary>
    /// The badge counting the achievement rewards waiting to be claimed; it hides at zero.
    /// </summary>
    public class AchievementNotificationController
    {
        private AchievementNotificationView m_MainView;
        private DataContainer m_DataContainer;

        private List<AchievementModel> m_AchievementModelList { get { return m_DataContainer.achievementModelList; } }
        private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

        /// <summary>
        /// Each achievement's stat must be one of the tracked stats (DataContainer.statTrackingData).
        /// </summary>
        public AchievementNotificationController(DataContainer dataContainer, AchievementNotificationView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

            for (int i = 0; i < m_AchievementModelList.Count; i++)
            {
                AchievementModel model = m_AchievementModelList[i];
                int index = i;
                model.onRewardClaimed += UpdateAchievementUnlocks;
                m_StatTrackingModel.callbackTable[model.achievementData.statType] += (statValue) => { UpdateAchievementUnlocks(index); };
            }
        }

        /// <summary>
        /// Counts again over every achievement, whichever one changed.
        /// </summary>
        public void UpdateAchievementUnlocks(int changedAchievement)
        {
            int unlocks = 0;
            for (int i = 0; i < m_AchievementModelList.Count; i++)
            {
                if (m_AchievementModelList[i].thresholdMet)
                {
                    ++unlocks;
                }
            }

            m_MainView.SetNotificationNumber(unlocks);
        }
    }
}
