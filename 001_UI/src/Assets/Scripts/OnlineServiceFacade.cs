using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Online.Controllers;
using BelroLix.Core;
using BelroLix.Domain;
using BelroLix.Houston.Controllers;
using BelroLix.Houston.Data;
using BelroLix.Houston.DataModel;
using BelroLix.Houston.Services;
using Data;
using UI.Models;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts
{
	/// <summary>
	/// The scene's online services: owns the MSDKOnlineController, runs its coroutines and hands
	/// every IOnlineController call on to it. It outlives scene loads, so the reset scene can wipe
	/// or replace the saves after the options menu asked for it.
	/// </summary>
	public class OnlineServiceFacade : ObdeNix.BehaviourSingleton<OnlineServiceFacade>, IOnlineController, ICoroutineStarter
	{
		private const string k_ResetSceneName = "ResetToLoadingScene";

		public string msdkSQLiteKey;
		public MSDK.msdk_LogLevel msdkLogLevel;
		public MSDK.msdk_Mode msdkMode;
		public string unityPlayerActivityClass = "com.unity3d.player.UnityPlayer";
		public string androidActivity = "currentActivity";

		private MSDKOnlineController m_OnlineController;

		/// <summary>
		/// Set when the saves are to be wiped by the reset scene.
		/// </summary>
		public bool resetSaves { get; private set; }

		/// <summary>
		/// Set when the saves are to be replaced by the cloud save in the reset scene.
		/// </summary>
		public bool fetchGameSaveDataFromCloud { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			if (isActiveInstance)
			{
				DontDestroyOnLoad(gameObject);
				m_OnlineController = new MSDKOnlineController(this, msdkSQLiteKey, msdkLogLevel, msdkMode, unityPlayerActivityClass, androidActivity, IntPtr.Zero);
			}
		}

		public void ExecuteCoroutine(IEnumerator routine)
		{
			StartCoroutine(routine);
		}

		/// <summary>
		/// Asks the reset scene to wipe the saves; the game quits once they are gone.
		/// </summary>
		public void ResetSaveData()
		{
			resetSaves = true;
			SceneManager.LoadScene(k_ResetSceneName);
		}

		/// <summary>
		/// Asks the reset scene to replace the saves with the cloud save; the game quits once it is written.
		/// </summary>
		public void FetchGameSaveDataFromCloud()
		{
			fetchGameSaveDataFromCloud = true;
			SceneManager.LoadScene(k_ResetSceneName);
		}

		public void NukeSavedData()
		{
			m_OnlineController.ResetSaveData();
		}

		public void FetchAndFlushGameSaveDataFromCloud(Action callback)
		{
			m_OnlineController.FetchGameSaveDataFromCloud(() => { callback(); });
		}

		public void UploadGameSaveDataToCloud(OnAsynCallCompleteStatusDel callback)
		{
			m_OnlineController.UploadGameSaveDataToCloud(callback);
		}

		public void Init(OnAsynCallCompleteDel callback)
		{
			m_OnlineController.Init(callback);
		}

		public void OnResume()
		{
			m_OnlineController.OnResume();
		}

		public void FlushAllDataToPersistentStore()
		{
			m_OnlineController.FlushAllDataToPersistentStore();
		}

		public PersistentData GetPersistentSavedDataValue(string key, bool isPrivate, bool autoUpdate)
		{
			return m_OnlineController.GetPersistentSavedDataValue(key, isPrivate, autoUpdate);
		}

		public StoreData GetStoreData(DateTime now)
		{
			return m_OnlineController.GetStoreData(now);
		}

		public ABTesting GetABTestingData()
		{
			return m_OnlineController.GetABTestingData();
		}

		public void GetUserItems(List<UserItem> items)
		{
			m_OnlineController.GetUserItems(items);
		}

		public void BuyPrimaryItem(uint tradeId, Action<uint, bool> callback, TelemetryModel telemetryModel)
		{
			m_OnlineController.BuyPrimaryItem(tradeId, callback, telemetryModel);
		}

		public bool CreditStoreItem(UserItem item, bool itemCappedAt, uint capAmount)
		{
			return m_OnlineController.CreditStoreItem(item, itemCappedAt, capAmount);
		}

		public bool IsIABAvailable()
		{
			return m_OnlineController.IsIABAvailable();
		}

		public void RestorePurchases()
		{
			m_OnlineController.RestorePurchases();
		}

		public void ConnectSocialNetwork(bool autoConnect = true, OnAsynCallCompleteStatusDel callback = null)
		{
			m_OnlineController.ConnectSocialNetwork(autoConnect, callback);
		}

		public void DisconnectSocialNetwork(OnAsynCallCompleteStatusDel callback = null)
		{
			m_OnlineController.DisconnectSocialNetwork(callback);
		}

		public void GetSocialNetworkConnectionStatus(OnAsynCallCompleteStatusDel callback)
		{
			m_OnlineController.GetSocialNetworkConnectionStatus(callback);
		}

		public void PublishRecordOnStoreLeaderboard(OnAsynCallCompleteStatusDel callback, string leaderboardID, string score)
		{
			m_OnlineController.PublishRecordOnStoreLeaderboard(callback, leaderboardID, score);
		}

		public void ShowNetworkLeaderboard(string leaderboardID)
		{
			m_OnlineController.ShowNetworkLeaderboard(leaderboardID);
		}

		public string GetHighestLevelReachedKey()
		{
			return m_OnlineController.GetHighestLevelReachedKey();
		}

		public void ShowNetworkAchievements()
		{
			m_OnlineController.ShowNetworkAchievements();
		}

		public void UpdateAchievement(OnAsynCallCompleteStatusDel callback, StoreAchievementData achievementData, UInt16 percentComplete, string achievementURL = null)
		{
			m_OnlineController.UpdateAchievement(callback, achievementData, percentComplete, achievementURL);
		}

		public void RegisterScoresToLeaderboard(OnAsynCallCompleteStatusDel callback, string lbcode, LeaderboardScore gameAttributes, string lbDisplayName)
		{
			m_OnlineController.RegisterScoresToLeaderboard(callback, lbcode, gameAttributes, lbDisplayName);
		}

		public void GetSurroundScoresFromLeaderboard(OnAsynCallCompleteResultDel<SurroundScoreData> callback, string leaderboardCode, int aroundPlayer, bool removeDuplicateNicknames = true)
		{
			m_OnlineController.GetSurroundScoresFromLeaderboard(callback, leaderboardCode, aroundPlayer, removeDuplicateNicknames);
		}
	}
}
