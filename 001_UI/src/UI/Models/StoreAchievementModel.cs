/*
 * Pushes store achievements to the online controller when tracked stats cross fixed thresholds.
 * StatTrackingModel calls UpdateStoreAchievement after every stat write. A write to any of the
 * eight watched stat types re-checks all eight thresholds; each hit sets a flag and sends the
 * matching entry of the store achievement data list. The flags live only in memory, so within one
 * instance each achievement is sent at most once.
 */
using UnityEngine;
using Assets.Scripts.Online.Controllers;
using BelroLix.Houston.Services;
using Data;

namespace UI.Models
{
    public class StoreAchievementModel
    {
        /// <summary>
        /// Each flag is set before its request is sent and is never cleared, whatever the outcome.
        /// All flags start false on each new instance.
        /// </summary>
        bool isFirstEncoreStarted;
        bool isTwentyFiveOutfitsStarted;
        bool isGig500Started;
        bool isPlay7DaysStarted;
        bool isBandmate250Started;
        bool isCriticalHits500Started;
        bool isRockules500Started;
        bool isTwentyFiveStageUpgradesStarted;

        StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }
        IOnlineController m_OnlineService;
        DataContainer m_DataContainer;
        System.Collections.Generic.List<Data.StoreAchievementData> m_StoreAchievementData { get { return m_DataContainer.storeAchievementData; } }

        /// <summary>
        /// The stat tracking model is looked up in the container on each use, so it only has to
        /// exist by the first UpdateStoreAchievement call.
        /// </summary>
        public StoreAchievementModel(DataContainer dataContainer, IOnlineController onlineController)
        {
            m_DataContainer = dataContainer;
            m_OnlineService = onlineController;
        }

        #region Updates
        public void UpdateStoreAchievement(StatTrackingData.EStatType Type)
        {
            // Writes to other stat types, such as playtime on every frame, skip all threshold
            // checks.
            if (Type == StatTrackingData.EStatType.HighestBandmateLevel
                || Type == StatTrackingData.EStatType.HighestGigReached
                || Type == StatTrackingData.EStatType.OutfitsCollected
                || Type == StatTrackingData.EStatType.TotalCriticalStrums
                || Type == StatTrackingData.EStatType.HighestRockulesLevel
                || Type == StatTrackingData.EStatType.StageUpgradesBought
                || Type == StatTrackingData.EStatType.ConsecutiveDaysPlayed
                || Type == StatTrackingData.EStatType.Encores
                )
            {
                // Thresholds and data list entries: bandmate level 250 sends entry 5, gig 500
                // entry 2, outfits 25 entry 1, encores 1 entry 0, critical strums 500 entry 6,
                // rockules 500 entry 7, stage upgrades 25 entry 8, and consecutive days 7 entry 3.
                if (m_StatTrackingModel[StatTrackingData.EStatType.HighestBandmateLevel] >= 250
                    && !isBandmate250Started)
                {
                    isBandmate250Started = true;
                    m_OnlineService.UpdateAchievement((AsynCallStatus status) => OnUpdateStoreAchievementComplete(status), m_StoreAchievementData[5], 100, null);
                }
                if (m_StatTrackingModel[StatTrackingData.EStatType.HighestGigReached] >= 500
                    && !isGig500Started)
                {
                    isGig500Started = true;
                    m_OnlineService.UpdateAchievement((AsynCallStatus status) => OnUpdateStoreAchievementComplete(status), m_StoreAchievementData[2], 100, null);
                }
                if (m_StatTrackingModel[StatTrackingData.EStatType.OutfitsCollected] >= 25
                    && !isTwentyFiveOutfitsStarted)
                {
                    isTwentyFiveOutfitsStarted = true;
                    m_OnlineService.UpdateAchievement((AsynCallStatus status) => OnUpdateStoreAchievementComplete(status), m_StoreAchievementData[1], 100, null);
                }
                // The first recorded encore brings Encores to 1 and sends entry 0 on that same
                // write.
                if (m_StatTrackingModel[StatTrackingData.EStatType.Encores] >= 1
                    && !isFirstEncoreStarted)
                {
                    isFirstEncoreStarted = true;
                    m_OnlineService.UpdateAchievement((AsynCallStatus status) => OnUpdateStoreAchievementComplete(status), m_StoreAchievementData[0], 100, null);
                }
                if (m_StatTrackingModel[StatTrackingData.EStatType.TotalCriticalStrums] >= 500
                    && !isCriticalHits500Started)
                {
                    isCriticalHits500Started = true;
                    m_OnlineService.UpdateAchievement((AsynCallStatus status) => OnUpdateStoreAchievementComplete(status), m_StoreAchievementData[6], 100, null);
                }
                if (m_StatTrackingModel[StatTrackingData.EStatType.HighestRockulesLevel] >= 500
                    && !isRockules500Started)
                {
                    isRockules500Started = true;
                    m_OnlineService.UpdateAchievement((AsynCallStatus status) => OnUpdateStoreAchievementComplete(status), m_StoreAchievementData[7], 100, null);
                }
                if (m_StatTrackingModel[StatTrackingData.EStatType.StageUpgradesBought] >= 25
                    && !isTwentyFiveStageUpgradesStarted)
                {
                    isTwentyFiveStageUpgradesStarted = true;
                    m_OnlineService.UpdateAchievement((AsynCallStatus status) => OnUpdateStoreAchievementComplete(status), m_StoreAchievementData[8], 100, null);
                }
                if (m_StatTrackingModel[StatTrackingData.EStatType.ConsecutiveDaysPlayed] >= 7
                    && !isPlay7DaysStarted)
                {
                    isPlay7DaysStarted = true;
                    m_OnlineService.UpdateAchievement((AsynCallStatus status) => OnUpdateStoreAchievementComplete(status), m_StoreAchievementData[3], 100, null);
                }
            }
        }

        /// <summary>
        /// The completion status is ignored, so a failed request leaves its flag set and is not
        /// retried.
        /// </summary>
        private void OnUpdateStoreAchievementComplete(AsynCallStatus status)
        {
        }
        #endregion

    }
}
