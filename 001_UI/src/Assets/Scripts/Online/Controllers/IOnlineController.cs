/*
 * Declares the contract game code uses to reach online services: persistent saves, store data and
 * purchases, A/B testing data, the social network, leaderboards and achievements. Most social,
 * leaderboard and achievement calls return nothing and report through the delegate passed in, so
 * their results arrive in that callback and not as a return value.
 */
using System;
using System.Collections.Generic;
using BelroLix.Domain;
using BelroLix.Houston.Data;
using BelroLix.Houston.DataModel;
using BelroLix.Houston.Services;
using Data;
using UI.Models;

namespace Assets.Scripts.Online.Controllers
{
    /// <summary>
    /// The game's online services: saves, store, social network, leaderboards and achievements.
    /// </summary>
    public interface IOnlineController
    {
        /// <summary>
        /// Init takes a completion delegate, so readiness is signalled through that callback and
        /// not by the call returning.
        /// </summary>
        void Init(OnAsynCallCompleteDel callback);
        void OnResume();
        void FlushAllDataToPersistentStore();
        PersistentData GetPersistentSavedDataValue(string key, bool isPrivate, bool autoUpdate);
        StoreData GetStoreData(DateTime now);
        ABTesting GetABTestingData();
        /// <summary>
        /// Fills a list that the caller supplies and owns, instead of returning a new one.
        /// </summary>
        void GetUserItems(List<UserItem> items);
        /// <summary>
        /// The purchase outcome comes back through the callback as a uint and a bool, and the
        /// telemetry model travels with the request.
        /// </summary>
        void BuyPrimaryItem(uint tradeId, Action<uint, bool> callback, TelemetryModel telemetryModel);
        bool CreditStoreItem(UserItem item, bool itemCappedAt, uint capAmount);
        bool IsIABAvailable();
        void RestorePurchases();
        void ConnectSocialNetwork(bool autoConnect = true, OnAsynCallCompleteStatusDel callback = null);
        void DisconnectSocialNetwork(OnAsynCallCompleteStatusDel callback = null);
        void GetSocialNetworkConnectionStatus(OnAsynCallCompleteStatusDel callback);
        void PublishRecordOnStoreLeaderboard(OnAsynCallCompleteStatusDel callback, string leaderboardID, string score);
        void ShowNetworkLeaderboard(string leaderboardID);
        string GetHighestLevelReachedKey();
        void ShowNetworkAchievements();
        void UpdateAchievement(OnAsynCallCompleteStatusDel callback, StoreAchievementData achievementData, UInt16 percentComplete, string achievementURL = null);
        void RegisterScoresToLeaderboard(OnAsynCallCompleteStatusDel callback, string lbcode, LeaderboardScore gameAttributes, string lbDisplayName);
        /// <summary>
        /// The aroundPlayer count and the duplicate-nickname switch, which is on by default, shape
        /// the SurroundScoreData handed to the callback.
        /// </summary>
        void GetSurroundScoresFromLeaderboard(OnAsynCallCompleteResultDel<SurroundScoreData> callback, string leaderboardCode, int aroundPlayer, bool removeDuplicateNicknames = true);
    }
}
