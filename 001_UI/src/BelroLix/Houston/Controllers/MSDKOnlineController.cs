/*
 * Adapts the MSDK layer to the game's IOnlineController interface on Android. Startup runs as
 * coroutines that each start an MSDK call and check its status every frame, and each completion
 * starts the next step. Services are created along the way: achievements after MSDK init, then
 * leaderboard, device save data and store once the game data step is reached. Most public methods
 * forward to one of those services, so they can only be used once the init chain has created it.
 * Social connection always targets the player network, and a flag set on a successful connection
 * decides whether OnResume reconnects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Online.Controllers;
using Data;
using BelroLix.Core;
using BelroLix.Domain;
using BelroLix.Houston.Data;
using BelroLix.Houston.DataModel;
using BelroLix.Houston.Services;
using BelroLix.Houston.Services.Helpers;
using UI.Models;
using UnityEngine;

namespace BelroLix.Houston.Controllers
{
    public class MSDKOnlineController : Assets.Scripts.Online.Controllers.IOnlineController
    {

        /// <summary>
        /// Key name returned unchanged by GetHighestLevelReachedKey; nothing else in this class
        /// reads it.
        /// </summary>
        private const string k_HighestLevelReachedKey = "highest_level_reached";

        /// <summary>
        /// Filled once in the constructor and handed to msdk_Init when Init runs, so construction
        /// must come before Init.
        /// </summary>
        private MSDK.msdk_InitializationFields m_InitParams;
        /// <summary>
        /// Runs every polling coroutine in this class; each async step advances one frame at a time
        /// through it.
        /// </summary>
        private ICoroutineStarter m_CoroutineStarter;
        /// <summary>
        /// Null until OnGameDataRetrieved runs; every save, flush and reset call uses it, including
        /// UploadGameSaveDataToCloud and UnInit.
        /// </summary>
        private DeviceSaveDataService m_SaveDataService;
        /// <summary>
        /// Created and initialised in OnGameDataRetrieved, the last step of the init chain; the
        /// buy, credit, consume, restore and store data calls all go through it.
        /// </summary>
        private MSDKStoreService m_StoreService;
        /// <summary>
        /// Created in OnGameDataRetrieved, so all leaderboard calls below need the init chain to
        /// have reached that step.
        /// </summary>
        private MSDKLeaderboardService m_LeaderboardService;
        /// <summary>
        /// Created in the constructor, so GetABTestingData returns an object even before Init, but
        /// it only receives its Houston key after MSDK init completes.
        /// </summary>
        private ABTesting m_ABTestingData;
        /// <summary>
        /// Created right after MSDK init completes, before user profile init starts.
        /// </summary>
        private MSDKAchievementService m_AchievementService;

        //Used to check if the alreay-initialized player is connected to FB/Google+. We don't want to re-establish connection after resume when already connected
        private bool m_SocialConnectInited;

        /// <summary>
        /// Status check called once per frame by MSDKAsyncPoll; only MSDK_STATUS_SUCCESS ends the
        /// wait.
        /// </summary>
        private delegate MSDK.msdk_Status IsAsyncCallComplete();

        //just used to hook up with the functions easier
        private delegate void StartAsyncCall();

        /// <summary>
        /// Only prepares parameters and captures the Android activity; no MSDK call is made until
        /// Init.
        /// </summary>
        public MSDKOnlineController(ICoroutineStarter coroutineStarter, string msdkSQLLiteKey, MSDK.msdk_LogLevel msdkLogLevel, MSDK.msdk_Mode msdkMode, string unityPlayerActivityClass, string androidActivity, IntPtr vmPtr)
        {
            m_CoroutineStarter = coroutineStarter;

            m_InitParams = new MSDK.msdk_InitializationFields();
            // Fills the struct with defaults first, so the lines after it override only mode, log
            // level and SQLite key.
            MSDK.InitializationFields_Init(m_InitParams);
            m_InitParams.mode = msdkMode;
            m_InitParams.minLogLevel = (uint)msdkLogLevel;
            m_InitParams.sqliteKey = msdkSQLLiteKey;
            // Reads the current activity from a static field on the given player class; both JNI
            // wrappers are disposed when the using blocks end.
            using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass(unityPlayerActivityClass))
            {
                using (AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>(androidActivity))
                {
                    m_InitParams.vm = vmPtr; // point to the android vm
                    // A JNI global reference stays valid after the local wrapper is disposed,
                    // which is why the activity handle is promoted inside the using block.
                    m_InitParams.androidActivity = AndroidJNI.NewGlobalRef(activity.GetRawObject()); // point to the current activity.
                }
            }
            m_ABTestingData = new ABTesting();
        }

        /// <summary>
        /// Startup runs as a chain: MSDK init, then user profile init, then game data, then store
        /// init. The callback is passed along to the store service, so it fires only at the end of
        /// that chain. If user profile init fails, the game data step is skipped and the chain goes
        /// on with the device save and the store.
        /// </summary>
        public void Init(OnAsynCallCompleteDel callback)
        {
            // The first lambda starts msdk_Init, MSDK.msdk_StatusInit is checked each frame, and
            // the last lambda continues the chain once init reports success.
            m_CoroutineStarter.ExecuteCoroutine(MSDKAsyncPoll(() =>
            {
                MSDK.msdk_Init(m_InitParams);
            },
                MSDK.msdk_StatusInit,
                () =>
                {
                    OnMSDKInitComplete(callback);
                }));
        }

        private void OnMSDKInitComplete(OnAsynCallCompleteDel callback)
        {
            m_AchievementService = new MSDKAchievementService(m_CoroutineStarter);

            // Runs as its own coroutine, alongside the profile init below; the achievement fetch
            // waits only for this connect attempt and is given its status, whatever it is.
            ConnectSocialNetwork(true, (status) =>
            {
                m_AchievementService.GetAchievements(status);
            });

            // The static delegate instances are registered before profile init is started, so they
            // are in place for any merge or account prompt during it.
            MSDK.Userprofile_RegisterMergeCallback(s_OnMerge);
            MSDK.UserProfile_RegisterWindowCallbacks(s_DisplayAccSelection, s_DisplayMergeAccounts, s_DisplayUnregisterAccount);

            // Houston keys are read here, after MSDK init, rather than in the constructor where
            // ABTesting is created.
            m_ABTestingData.Init(GetHoustonKey("abtesting"));

            m_CoroutineStarter.ExecuteCoroutine(MSDKAsyncPoll(MSDK.UserProfile_CallInit,
                MSDK.UserProfile_StatusInit,
                () =>
                {
                    OnUserProfileInitComplete(callback);
                }));
        }

        private void OnUserProfileInitComplete(OnAsynCallCompleteDel callback)
        {
            bool initSucceeded = false;
            // Read once profile init reports done; any result other than MSDK_SUCCESS counts as
            // failure.
            MSDK.msdk_Result initResult = MSDK.UserProfile_ResultInit();
            if (initResult == MSDK.msdk_Result.MSDK_SUCCESS)
            {
                initSucceeded = true;
            }
            else
            {
                Debug.LogError("User Profile Init Failed.");
                // Failure still runs the rest of the chain, so save data, leaderboard and store
                // are created and Init's callback still fires; only the game data fetch is
                // skipped.
                OnGameDataRetrieved(callback);
            }

            if (initSucceeded)
            {
                m_CoroutineStarter.ExecuteCoroutine(MSDKAsyncPoll(MSDK.UserProfile_CallGameData,
                    MSDK.UserProfile_StatusGameData,
                    () =>
                    {
                        OnGameDataRetrieved(callback);
                    }));
            }
        }

        public void ConnectSocialNetwork(bool autoConnect = true, OnAsynCallCompleteStatusDel callback = null)
        {
            // Always connects through ManualConnectSocialNetwork on the player network, passing
            // the callback through.
            m_CoroutineStarter.ExecuteCoroutine(ManualConnectSocialNetwork(MSDK.msdk_NetworkId.MSDK_NETWORKID_PLAYER, callback));
        }

        /// <summary>
        /// Checks the auto-connect status each frame, releases the call, updates the reconnect flag
        /// through PrintSocialConnectionInfo and then reports ACS_SUCCESS.
        /// </summary>
        IEnumerator AutoConnectSocialNetwork(OnAsynCallCompleteStatusDel callback = null)
        {
            MSDK.SocialConnection_CallAutoConnect();
            while (MSDK.SocialConnection_StatusAutoConnect() != MSDK.msdk_Status.MSDK_STATUS_SUCCESS)
            {
                yield return null;
            }

            MSDK.SocialConnection_ReleaseAutoConnect();
            PrintSocialConnectionInfo();
            if (callback != null)
            {
                callback(AsynCallStatus.ACS_SUCCESS);
            }
        }

        /// <summary>
        /// Fetches connection info for the player network and sets the reconnect flag only when
        /// connected; when not connected the flag keeps its previous value.
        /// </summary>
        private void PrintSocialConnectionInfo()
        {
            MSDK.msdk_NetworkId network;
            network = MSDK.msdk_NetworkId.MSDK_NETWORKID_PLAYER;
            if (MSDK.SocialConnection_IsConnected(network) == MSDK.MSDK_TRUE)
            {
                MSDK.SocialConnection_GetInfo(network);
                // Marks that a connection succeeded once, so OnResume knows to reconnect.
                // DisconnectSocialNetwork clears the flag.
                m_SocialConnectInited = true;
            }
        }

        /// <summary>
        /// When already connected it reports ACS_SUCCESS at once with no connect call. Otherwise it
        /// connects, polls until done and maps MSDK_SUCCESS to ACS_SUCCESS, a cancelled login to
        /// ACS_NON_CRITICAL_FAIL and any other result to ACS_FAILURE.
        /// </summary>
        IEnumerator ManualConnectSocialNetwork(MSDK.msdk_NetworkId network, OnAsynCallCompleteStatusDel callback = null)
        {
            if (MSDK.SocialConnection_IsConnected(network) != MSDK.MSDK_TRUE)
            {
                MSDK.SocialConnection_CallConnect(network);
                while (MSDK.SocialConnection_StatusConnect(network) != MSDK.msdk_Status.MSDK_STATUS_SUCCESS)
                {
                    yield return null;
                }

                // The result is captured before ReleaseConnect ends the connect call.
                MSDK.msdk_Result result = MSDK.SocialConnection_ResultConnect(network);
                MSDK.SocialConnection_ReleaseConnect(network);
                PrintSocialConnectionInfo();
                if (callback != null)
                {
                    if (result == MSDK.msdk_Result.MSDK_SUCCESS)
                    {
                        callback(AsynCallStatus.ACS_SUCCESS);
                    }
                    else if (result == MSDK.msdk_Result.MSDK_CANCEL_LOGIN)
                    {
                        callback(AsynCallStatus.ACS_NON_CRITICAL_FAIL);
                    }
                    else
                    {
                        callback(AsynCallStatus.ACS_FAILURE);
                    }
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(AsynCallStatus.ACS_SUCCESS);
                }
            }
        }

        public void FetchGameSaveDataFromCloud(OnAsynCallCompleteDel callback)
        {
            // Needs m_SaveDataService, so it only works after the init chain reaches
            // OnGameDataRetrieved.
            m_SaveDataService.GetSaveDataFromCloud(callback, true, false);
        }

        public void UploadGameSaveDataToCloud(OnAsynCallCompleteStatusDel callback)
        {
            // Flush runs first, so pending local changes are written to disk before the upload
            // call starts.
            FlushAllDataToPersistentStore();
            m_SaveDataService.UploadToCloud(callback);
        }

        private void OnGameDataRetrieved(OnAsynCallCompleteDel callback)
        {
            m_LeaderboardService = new MSDKLeaderboardService(m_CoroutineStarter);

            // Released on both paths: after a fetched game data call and after a failed profile
            // init.
            MSDK.UserProfile_ReleaseGameData();

            string persistentPath = UnityEngine.Application.persistentDataPath;
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                // For example "/storage/emulated/0/Android/data/com.x/files" becomes
                // "/data/data/com.x/files".
                persistentPath = UnityEngine.Application.persistentDataPath.Replace("storage/emulated/0/Android", "data");
            }
            m_SaveDataService = new DeviceSaveDataService(persistentPath);

            // Requests the gameplay_model entry from the game data domain of the user profile.
            MSDK.UserProfile_GetData("gameplay_model", MSDK.msdk_UserProfileDomain.MSDK_PROFILEDOMAIN_GAMEDATA);

            //Do the store init here since there could be items unspent, need to credit the user
            m_StoreService = new MSDKStoreService(m_CoroutineStarter);
            // Store init is last and receives Init's callback, so the caller hears back only once
            // the store is set up.
            m_StoreService.Init(callback);
        }

        public static string TestMergeCallback(string saves)
        {
            // Used as MSDK's merge callback through s_OnMerge. Starts from the local profile and
            // returns instead the candidate save with the latest msdk_date; if saves is null or no
            // date parses, the local profile is returned.
            string retVal = MSDK.UserProfile_GetLocal();

            if (saves != null)
            {
                List<string> saveObjects = MSDKSaveDataService.ParseSaveObjects(saves);
                DateTime latestDate = DateTime.MinValue;
                string latestData = null;

                // figure out what is the most recent data
                const string kDateKey = "msdk_date";
                foreach (string save in saveObjects)
                {
                    // find the date
                    int dateIndex = save.IndexOf(kDateKey) + kDateKey.Length;
                    // Skips past the key, then the colon, then takes the text between the next two
                    // double quotes; for a save holding "msdk_date":"123" this yields 123.
                    int delimiterIndex = save.IndexOf(':', dateIndex) + 1;
                    int dateStart = save.IndexOf('\"', delimiterIndex);
                    int dateEnd = save.IndexOf('\"', dateStart + 1);
                    string date = save.Substring(dateStart + 1, dateEnd - dateStart - 1);
                    // convert it to a datetime object
                    DateTime saveDate = DateTime.MaxValue;
                    // A failed TryParse sets saveDate to DateTime.MinValue, so the MaxValue start
                    // never survives; a value that is also not a number stays at MinValue and can
                    // never be chosen.
                    if (DateTime.TryParse(date, out saveDate))
                    {
                        // A text date parsed without a zone is treated as local time and
                        // converted, so it compares in UTC with epoch-based values.
                        saveDate = saveDate.ToUniversalTime();
                    }
                    else
                    {
                        // try and parse it as milliseconds in unix epoch
                        long ms;
                        if (long.TryParse(date, out ms))
                        {
                            DateTime epoch = new DateTime(1970, 1, 1, 00, 00, 00, DateTimeKind.Utc);
                            // For example, 60000 gives one minute after the Unix epoch, in UTC.
                            saveDate = epoch.AddMilliseconds(ms);
                        }
                    }
                    // Strict comparison: on equal dates the save that appears first in the list is
                    // kept.
                    if (saveDate > latestDate)
                    {
                        latestData = save;
                        latestDate = saveDate;
                    }
                }

                if (latestData != null)
                {
                    retVal = latestData;
                }
            }

            return retVal;
        }

        //Called when there are multiple profiles and the player needs to choose
        public static void DisplayAccountSelection(MSDK.msdk_ProfileInfo p_currentProfile, MSDK.msdk_ProfileInfo p_newProfile)
        {
            // MSDK chooses a profile (p_currentProfile), just submit the current profile.
            MSDK.UserProfile_OnAccountSelection(p_currentProfile);
        }

        // Called when there is a conflict: two profiles exist and MSDK thinks the user wants to merge!
        public static void DisplayMergeAccounts(MSDK.msdk_ProfileInfo p_currentProfile, MSDK.msdk_ProfileInfo p_newProfile)
        {
            // The conditional always yields MSDK_FALSE, so every merge prompt is answered with no
            // merge.
            MSDK.UserProfile_OnMergeAction(false ? MSDK.MSDK_TRUE : MSDK.MSDK_FALSE);
        }

        // Called when player unregisters from game
        public static void DisplayUnregisterAccount(MSDK.msdk_ProfileInfo p_currentProfile)
        {
            // Answers the unregister request at once, without showing anything.
            MSDK.UserProfile_OnUnregisterAction();
        }

        public void OnResume()
        {
            //If the sco is already inited (meaning the player has successfully connected to FB/G+).
            // Also check if there is any network reachability tp prevent error code 113 on BlueStacks layer
            // This happens when there is no default route present to the desired hots
            if (m_SocialConnectInited && Application.internetReachability != NetworkReachability.NotReachable)
            {
                // No callback is passed, and ManualConnectSocialNetwork makes no connect call if
                // the player network is still connected.
                m_CoroutineStarter.ExecuteCoroutine(ManualConnectSocialNetwork(MSDK.msdk_NetworkId.MSDK_NETWORKID_PLAYER));
            }
        }

        public void UnInit()
        {
            // Store deinit comes before the flush; both services must exist, so this needs Init to
            // have reached OnGameDataRetrieved.
            m_StoreService.Deinit();
            FlushAllDataToPersistentStore();
        }

        public ABTesting GetABTestingData()
        {
            return m_ABTestingData;
        }

        public string GetHoustonKey(string key)
        {
            return MSDK.HoustonKeys_Get(key);
        }

        public void FlushAllDataToPersistentStore()
        {
            m_SaveDataService.FlushToDisk();
        }

        public PersistentData GetPersistentSavedDataValue(string key, bool isPrivate, bool autoUpdate)
        {
            return m_SaveDataService.GetPersistentSavedDataValue(key, isPrivate, autoUpdate);
        }

        public void ResetSaveData()
        {
            m_SaveDataService.ResetSaveData();
        }

        public StoreData GetStoreData(DateTime now)
        {
            // Builds one StoreData from the given time and both item lists of the store service.
            return MSDKStoreServiceHelper.MakeStoreData(now, m_StoreService.GetPrimaryStoreItems(), m_StoreService.GetSecondaryStoreItems());
        }

        public void BuyPrimaryItem(uint tradeId, Action<uint, bool> callback, TelemetryModel telemetryModel)
        {
            // callback.Invoke is bound to the callback here, so a null callback throws before any
            // purchase starts.
            m_StoreService.BuyPrimaryItem(tradeId, callback.Invoke, telemetryModel);
        }

        public bool BuySecondaryStoreItem(uint tradeId)
        {
            return m_StoreService.BuySecondaryStoreItem(tradeId);
        }

        public bool CreditStoreItem(UserItem item, bool itemCappedAt, uint capAmount)
        {
            // Only the item's id and amount are forwarded, together with the cap flag and cap
            // amount.
            return m_StoreService.CreditStoreItem(item.id, item.amount, itemCappedAt, capAmount);
        }

        public bool ConsumeStoreItem(UserItem item)
        {
            return m_StoreService.ConsumeStoreItem(item.id, item.amount);
        }

        public bool IsIABAvailable()
        {
            return m_StoreService.IsIAPAvailable();
        }

        public void RestorePurchases()
        {
            m_StoreService.RestorePrimaryItemPurchases();
        }

        public void GetUserItems(List<UserItem> items)
        {
            // Appends one UserItem per MSDK store item to the caller's list without clearing it
            // first.
            MSDK.msdk_StoreItem[] userItems = MSDK.Store_UserItems();
            foreach (MSDK.msdk_StoreItem item in userItems)
            {

                UserItem userItem = new UserItem();

                userItem.id = item.itemId;
                userItem.amount = item.amount;

                items.Add(userItem);
            }
        }

        /// <summary>
        /// Starts the call synchronously, then yields one frame per check; onComplete runs in the
        /// frame where the status first reads MSDK_STATUS_SUCCESS. There is no timeout, so any
        /// other status keeps it polling.
        /// </summary>
        IEnumerator MSDKAsyncPoll(StartAsyncCall startAsync, MSDKOnlineController.IsAsyncCallComplete isComplete, OnAsynCallCompleteDel onComplete)
        {
            startAsync();
            while (isComplete() != MSDK.msdk_Status.MSDK_STATUS_SUCCESS)
            {
                yield return null;
            }

            onComplete();
        }

        public void GetScoreFromLeaderboard(OnAsynCallCompleteResultDel<LeaderboardDataRecieved[]> callback,
            string leaderboardCode)
        {
            // The third argument is always true from this entry point.
            m_LeaderboardService.GetScoreFromLeaderboard(callback, leaderboardCode, true);
        }

        public void RegisterScoresToLeaderboard(OnAsynCallCompleteStatusDel callback, string lbcode,
            LeaderboardScore gameAttributes, string lbDisplayName)
        {
            m_LeaderboardService.RegisterScoreOnLeaderboard(callback, lbcode, gameAttributes, lbDisplayName);
        }

        public void GetSurroundScoresFromLeaderboard(OnAsynCallCompleteResultDel<SurroundScoreData> callback, string leaderboardCode, int aroundPlayer, bool removeDuplicateNicknames = true)
        {
            // removeDuplicateNicknames defaults to true and is passed through as given.
            m_LeaderboardService.GetSurroundScores(callback, leaderboardCode, aroundPlayer, removeDuplicateNicknames);
        }

        public void ShowNetworkLeaderboard(string leaderboardID)
        {
            m_LeaderboardService.ShowNetworkLeaderboard(leaderboardID);
        }

       public void PublishRecordOnStoreLeaderboard(OnAsynCallCompleteStatusDel callback, string leaderboardID, string score)
        {
            m_LeaderboardService.PublishRecordOnStoreLeaderboard(callback, leaderboardID, score);
        }

        public string GetHighestLevelReachedKey()
        {
            return k_HighestLevelReachedKey;
        }

        public void DisconnectSocialNetwork(OnAsynCallCompleteStatusDel callback = null)
        {
            // Reports ACS_SUCCESS in both branches; the reconnect flag is cleared only when a
            // logout actually happens.
            MSDK.msdk_NetworkId network;
            network = MSDK.msdk_NetworkId.MSDK_NETWORKID_PLAYER;
            if (MSDK.SocialConnection_IsConnected(network) == MSDK.MSDK_TRUE)
            {
                MSDK.SocialConnection_Logout(network);
                m_SocialConnectInited = false;
                if (callback != null)
                {
                    callback(AsynCallStatus.ACS_SUCCESS);
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(AsynCallStatus.ACS_SUCCESS);
                }
            }
        }

        public void ShowNetworkAchievements()
        {
            // The achievement service exists only after MSDK init completes, so this and
            // UpdateAchievement need Init to have got that far.
            m_AchievementService.ShowNetworkAchievement();
        }

        public void UpdateAchievement(OnAsynCallCompleteStatusDel callback, StoreAchievementData achievementData, UInt16 percentComplete, string achievementURL = null)
        {
            m_AchievementService.UpdateAchievement(callback, achievementData, percentComplete, achievementURL);
        }

       public void GetSocialNetworkConnectionStatus(OnAsynCallCompleteStatusDel callback)
        {
            MSDK.msdk_NetworkId network;
            network = MSDK.msdk_NetworkId.MSDK_NETWORKID_PLAYER;

            // With a null callback the connection state is not queried at all.
            if (callback != null)
            {
                if (MSDK.SocialConnection_IsConnected(network) == MSDK.MSDK_TRUE)
                {
                    callback(AsynCallStatus.ACS_SUCCESS);
                }
                else
                {
                    callback(AsynCallStatus.ACS_FAILURE);
                }
            }
        }

        /// <summary>
        /// Static fields keep one delegate instance per profile callback referenced for the life of
        /// the class, and these same instances are the ones OnMSDKInitComplete registers.
        /// </summary>
        private static MSDK.UserProfile_MergeData s_OnMerge = new MSDK.UserProfile_MergeData(TestMergeCallback);
        private static MSDK.UserProfile_DisplayAccountSelection s_DisplayAccSelection = new MSDK.UserProfile_DisplayAccountSelection(DisplayAccountSelection);
        private static MSDK.UserProfile_DisplayMergeAccounts s_DisplayMergeAccounts = new MSDK.UserProfile_DisplayMergeAccounts(DisplayMergeAccounts);
        private static MSDK.UserProfile_DisplayUnregisterAccount s_DisplayUnregisterAccount = new MSDK.UserProfile_DisplayUnregisterAccount(DisplayUnregisterAccount);
    }
}
