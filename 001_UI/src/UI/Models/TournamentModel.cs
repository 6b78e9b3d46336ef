/*
 * Tracks a once-a-day tournament: whether one may start, whether it is active or complete, the
 * player's best stage during it, and the reward paid afterwards. All state except the opponent
 * list lives in PersistentData under the keys below. The opponents are binary-serialized to a file
 * under the platform save folder. The constructor builds the save folders and subscribes to the
 * container's update, stage and boss-timer events, so the DataContainer must already hold its
 * progression model. Init must run after construction; StartTournament and ClaimReward then move
 * the flags through active, complete and claimed.
 */
using UnityEngine;
using System;
using BelroLix;
using System.IO;
using System.Collections.Generic;
using Data;
using System.Runtime.Serialization.Formatters.Binary;
using static Data.StatTrackingData;
using BelroLix.Houston.DataModel;
using Scripts;
using System.Linq;


namespace UI.Models
{
    /// <summary>
    /// A dependency Leaf Node (L3) (view model) for Tournament logic.
    /// </summary>
    public class TournamentModel
    {
        /// <summary>
        /// Signature of the handler that StartTournament queues through ViewUpdateEvents.
        /// </summary>
        public delegate void OnTournamentStart();

        #region Keys
        const string k_NoSaveDataString = "NOSAVEDATA";
        /// <summary>
        /// Keys under which PersistentData stores the tournament state. Renaming one drops the
        /// value saved under the old key, and its getter then falls back to the default.
        /// </summary>
        const string k_TournamentDifficultyLevelKey = "tournament_difficulty_level_key";
        const string k_TournamentActiveKey = "tournament_active_key";
        const string k_TournamentCompleteKey = "tournament_complete_key";
        const string k_TournamentStartTimeKey = "tournament_start_time_key";
        const string k_RewardClaimedKey = "reward_claimed_key";
        const string k_PlayerMaxLevelKey = "player_max_level_key";
        const string k_PlayersPreviousTournamentRankKey = "players_previous_tournament_rank_key";
        #endregion

        #region Events
        /// <summary>
        /// Both callbacks are handed to m_UpdateEvents rather than invoked on the spot; a null
        /// field means no listener, and nothing is queued.
        /// </summary>
        public TournamentModel.OnTournamentStart onTournamentStart;
        public System.Action onRewardClaimed;
        #endregion

        #region Member variables
        private DataContainer m_DataContainer;
		private BelroLix.Domain.PersistentData m_PersistentData;
        private ViewUpdateEvents m_UpdateEvents;

        /// <summary>
        /// Filled by Init (from the save file, ghost data or generated opponents) or by
        /// StartTournament. While it is null, numberOfOpponents and SortOpponentList throw.
        /// </summary>
        public TournamentOpponent[] opponents;
        /// <summary>
        /// When set, newTournamentAvailable ignores network, stats and weekday, but an active
        /// tournament or an unclaimed reward still blocks it; StartTournament clears the flag.
        /// </summary>
        public bool debugTournamentAvailable;
        #endregion

        #region Constructors
        public TournamentModel(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, ViewUpdateEvents updateEvents)
        {
            m_DataContainer = dataContainer;
            // UpdateModel runs on every container update and closes the tournament once its day
            // has passed.
            m_DataContainer.onModelUpdate += UpdateModel;
			m_PersistentData = persistentData;
            m_UpdateEvents = updateEvents;

            // m_ProgressionModel reads through the container, so the container's progression model
            // must exist at this point.
            m_ProgressionModel.onStageChanged += OnNewStageReached;

            // Creates the three nested folders in order. The later paths join gameSavePath and
            // tournamentDataPath with no separator, so those configured values must carry their
            // own slashes.
            if (!Directory.Exists(saveDataPath))
            {
                Directory.CreateDirectory(saveDataPath);
            }

            if (!Directory.Exists(saveDataPath + "/" + m_TournamentData.gameSavePath))
            {
                Directory.CreateDirectory(saveDataPath + "/" + m_TournamentData.gameSavePath);
            }

            if (!Directory.Exists(saveDataPath + "/" + m_TournamentData.gameSavePath + m_TournamentData.tournamentDataPath))
            {
                Directory.CreateDirectory(saveDataPath + "/" + m_TournamentData.gameSavePath + m_TournamentData.tournamentDataPath);
            }

            // A boss timer running out during an active tournament burns out one sidekick.
            m_ProgressionModel.onBossTimerExpired += BurnoutRandomSidekick;
        }
        #endregion

        #region Accessors
        /// <summary>
        /// These accessors read through the container on each use, so they always return whatever
        /// model the container holds at call time.
        /// </summary>
        private ProgressionModel m_ProgressionModel
        {
            get { return m_DataContainer.progressionModel; }
        }
        private RewindMenuModel m_RewindMenuModel
        {
            get { return m_DataContainer.rewindMenuModel; }
        }
        private StatTrackingModel m_StatTrackingModel
        {
            get { return m_DataContainer.statTrackingModel; }
        }
        private TournamentData m_TournamentData
        {
            get { return m_DataContainer.tournamentData; }
        }
        private ConsumableDropRateModel m_DropRateModel
        {
            get { return m_DataContainer.dropRateModel; }
        }
        private Gameplay.Models.CollectableManagerModel m_CollectableManagerModel
        {
            get { return m_DataContainer.collectableManagerModel; }
        }
        private CurrencyModel m_CurrencyModel
        {
            get { return m_DataContainer.currencyModel; }
        }
        private ArtificialOpponentData m_ArtificialOpponentData
        {
            get { return m_DataContainer.artificialOpponentData; }
        }
        private LeaderboardModel m_LeaderboardModel { get { return m_DataContainer.leaderboardModel; } }
        private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }
        private bool m_UseZip { get { return m_TournamentData.useZip; } }
        #endregion

        #region Methods
        public void Init()
        {
            // Runs first so that a tournament whose day ran out while the game was closed is
            // marked complete before deciding whether opponents are needed. On a fresh install the
            // start time defaults to DateTime.MinValue, so this marks the tournament complete;
            // because rewardClaimed defaults to true, the branch below is then skipped.
            CheckEndOfTournament();

            // Opponents are needed while a tournament runs, and after it ends until the reward is
            // claimed.
            if (tournamentActive || (tournamentComplete && !rewardClaimed))
            {
                // A missing, unreadable or wrong-sized save file falls through to rebuilding the
                // list.
                if (!LoadSavedOpponents())
                {
                    opponents = new TournamentOpponent[m_TournamentData.numberOfOpponents];
                    // Ghost opponents built from leaderboard data fill the array first, and the
                    // return value is how many slots they took. Example: 10 opponents needed and 7
                    // ghosts returned, so generation fills the remaining 3 and is passed 7.
                    int numberOfGhostedOpponents = m_LeaderboardModel.GetGhostDataOpponents(m_TournamentData.numberOfOpponents, ref opponents);
                    if((m_TournamentData.numberOfOpponents - numberOfGhostedOpponents) > 0)
                    {
                        m_LeaderboardModel.GenerateArtificialOpponents(numberOfGhostedOpponents, ref opponents);
                    }
                }
            }
        }
        #region Saving/Loading/Download
        /// <summary>
        /// OS specific directory where save data lives. Doesn't really need to be here if we move EVERYTHING
        /// save data related to a ViewModel that lives in it's own save file.
        /// </summary>
        /// <value>The save data path.</value>
        private string saveDataPath
        {
            get
            {
                // Starts from Unity's persistentDataPath and rewrites one path fragment on Android
                // and iOS; other platforms use the path unchanged. Every save path in this class
                // is built on this value.
                string path = Application.persistentDataPath;
                if (Application.platform == RuntimePlatform.Android)
                {
                    path = path.Replace("storage/emulated/0/Android", "data");
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    path = path.Replace("game.app/Data", "Documents/");
                }

                return path;
            }
        }

        private bool LoadSavedOpponents()
        {
            // The full path is saveDataPath, then a slash, then gameSavePath, tournamentDataPath
            // and filename joined directly; SaveOpponents writes to the same path.
            if (File.Exists(saveDataPath + "/" + m_TournamentData.gameSavePath + m_TournamentData.tournamentDataPath + m_TournamentData.filename))
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = File.Open(saveDataPath + "/" + m_TournamentData.gameSavePath + m_TournamentData.tournamentDataPath + m_TournamentData.filename, FileMode.OpenOrCreate);
                try
                {
                    // Any deserialization error or wrong type is caught below and reported as
                    // false, and the finally block closes the stream on every path.
                    opponents = (TournamentOpponent[])bf.Deserialize(file);

                    // A saved list whose length differs from the configured count is rejected, so
                    // Init regenerates it; until then opponents still holds the loaded array.
                    if (opponents.Length != m_TournamentData.numberOfOpponents)
                    {
                        return false;
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    file.Close();
                }
            }

            return false;
        }

        public void SaveOpponents()
        {
            // Writes nothing for a null or empty list, so an earlier file stays in place;
            // File.Create overwrites any existing file.
            if (opponents != null && opponents.Length > 0)
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file;
                file = File.Create(saveDataPath + "/" + m_TournamentData.gameSavePath + m_TournamentData.tournamentDataPath + m_TournamentData.filename);
                bf.Serialize(file, opponents);
                file.Close();
            }
        }
        #endregion
        #endregion

        #region Player Prefs
        /// <summary>
        /// Returns the current difficulty of the tournament. This represents the maximum level of any artificial opponent.
        /// </summary>
        /// <value>The level of the tournament difficulty.</value>
        public int tournamentDifficultyLevel
        {
            get
            {
				// Falls back to the artificial opponents' lowestMaximumLevel until a value is
				// stored.
				return m_PersistentData.GetValue(k_TournamentDifficultyLevelKey, m_ArtificialOpponentData.lowestMaximumLevel);
            }
            set
            {
				m_PersistentData.SetValue(k_TournamentDifficultyLevelKey, value);
            }
        }

        public void SortOpponentList()
        {
            // Levels are evaluated at the current elapsed second. orderby sorts ascending and
            // Reverse flips the result, giving the highest level first, with equal levels coming
            // out in reverse of their previous order. Example: levels 5, 9, 9 at indices 0, 1, 2
            // end up as indices 2, 1, 0.
            int time = (int)elapsedTournamentTime.TotalSeconds;
            opponents = (from x in opponents orderby x.GetLevel(time) select x).Reverse().ToArray();
        }

        public bool tournamentActive
        {
            get
            {
				return m_PersistentData.GetValue(k_TournamentActiveKey, false);
            }
            private set
            {
				m_PersistentData.SetValue(k_TournamentActiveKey, value);
            }
        }

        public bool tournamentComplete
        {
            get
            {
				return m_PersistentData.GetValue(k_TournamentCompleteKey, false);
            }
            private set
            {
				m_PersistentData.SetValue(k_TournamentCompleteKey, value);
            }
        }

        public DateTime tournamentStartTime
        {
            get
            {
				// Returns DateTime.MinValue until a tournament has been started.
				return m_PersistentData.GetValue(k_TournamentStartTimeKey, DateTime.MinValue);
            }
            set
            {
				m_PersistentData.SetValue(k_TournamentStartTimeKey, value);
            }
        }

        public TimeSpan elapsedTournamentTime
        {
            get
            {
                // Measured against UtcNow, so the stored start time must be UTC, as
                // StartTournament writes it.
                return DateTime.UtcNow.Subtract(tournamentStartTime);
            }
        }

        public DateTime tournamentEndTime
        {
            get
            {
                // A tournament always lasts exactly one day from its start.
                return tournamentStartTime.AddDays(1.0);
            }
        }

        public bool rewardClaimed
        {
            get
            {
				// Defaults to true, so a player who never started a tournament is not treated as
				// owing a claim, which would otherwise block newTournamentAvailable.
				return m_PersistentData.GetValue(k_RewardClaimedKey, true);
            }
            set
            {
				m_PersistentData.SetValue(k_RewardClaimedKey, value);
            }
        }

        public int playerMaxLevel
        {
            get
            {
				// Best stage reached in the current tournament: StartTournament resets it to 1,
				// and OnNewStageReached raises it.
				return m_PersistentData.GetValue(k_PlayerMaxLevelKey, 1);
            }
            private set
            {
				m_PersistentData.SetValue(k_PlayerMaxLevelKey, value);
            }
        }

        public int playersPreviousTournamentRank
        {
            get
            {
				// Stays 0 until written; StartTournament resets it to 0.
				return m_PersistentData.GetValue(k_PlayersPreviousTournamentRankKey, 0);
            }
            set
            {
				m_PersistentData.SetValue(k_PlayersPreviousTournamentRankKey, value);
            }
        }
        #endregion

        #region Tournament Begin Conditions
        public bool CheckOnlineForTournament() {
            return false;
        }
		
        public bool newTournamentAvailable
        {
            get
            {
                // Checks short-circuit in order. An active tournament or an unclaimed reward
                // always blocks, and the debug flag bypasses every later condition.
                if (tournamentActive || !rewardClaimed)
                    return false;

                if (debugTournamentAvailable)
                    return true;

                // With no network there is never a tournament.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                    return false;

                // Requires at least one encore and a highest gig of at least minGigToStart.
                if (m_StatTrackingModel[EStatType.Encores] < 1.0)
                    return false;

                if (m_StatTrackingModel[EStatType.HighestGigReached] < m_TournamentData.minGigToStart)
                    return false;

                if (CheckOnlineForTournament())
                {
                    return true;
                }

                // Otherwise a tournament is available only on configured weekdays, judged by the
                // UTC day, which can differ from the player's local day.
                return m_TournamentData.tournamentDays.Contains(DateTime.UtcNow.DayOfWeek);
            }
        }
        #endregion

        public int numberOfOpponents
        {
            get
            {
                return opponents.Length;
            }
        }

        private void UpdateModel()
        {
            // Only an active tournament is checked, so a complete flag set earlier is left
            // untouched here.
            if (tournamentActive)
            {
                CheckEndOfTournament();
            }
        }

        private void CheckEndOfTournament()
        {
            // At or after the end time, active flips to complete. rewardClaimed is left as it is,
            // so the reward stays pending.
            if (DateTime.UtcNow >= tournamentEndTime)
            {
                tournamentActive = false;
                tournamentComplete = true;
            }
        }

        public void StartTournament(TournamentOpponent[] newOpponents)
        {
            // Opponents are saved before any flag changes, so a restart from this point on can
            // reload them.
            m_DataContainer.telemetryModel.TournamentStart();
            opponents = newOpponents;
            SaveOpponents();

            // The start time is UtcNow, matching the UTC comparisons in elapsedTournamentTime and
            // CheckEndOfTournament.
            tournamentStartTime = DateTime.UtcNow;

            tournamentActive = true;
            tournamentComplete = false;
            // Marks the reward pending, which blocks newTournamentAvailable until ClaimReward
            // runs.
            rewardClaimed = false;

            playerMaxLevel = 1;
            playersPreviousTournamentRank = 0;

            debugTournamentAvailable = false;

            // The null check happens now; the handler field is read again when the queued delegate
            // runs.
            if (onTournamentStart != null)
            {
                m_UpdateEvents.AddEvent(delegate {
                    onTournamentStart();
                });
            }
        }

        void OnNewStageReached(int stageNumber)
        {
            if (tournamentActive)
            {
                // Keeps the highest stage, so dropping back never lowers it. Example: with 12
                // stored, reaching stage 9 keeps 12, while stage 15 raises it to 15.
                playerMaxLevel = Mathf.Max(playerMaxLevel, stageNumber);
            }
        }

        public TournamentData.TournamentPrize GetPrize(int playerRank)
        {
            // Thresholds are rank ceilings checked in order, so the second must exceed the first.
            // Any rank past the second threshold gets the third prize, even beyond the third
            // threshold.
            if (playerRank <= m_TournamentData.firstPrize.threshold)
            {
                return m_TournamentData.firstPrize;
            }
            else if (playerRank <= m_TournamentData.secondPrize.threshold)
            {
                return m_TournamentData.secondPrize;
            }
            else
            {
                return m_TournamentData.thirdPrize;
            }
        }

        public int GetThreshold(int playerRank)
        {
            // Returns how many ranks the player's prize bracket spans. Example: with thresholds 3,
            // 10 and 50, rank 2 gives 3, rank 7 gives 10 - 3 = 7, and rank 20 gives 50 - 10 = 40.
            if (playerRank <= m_TournamentData.firstPrize.threshold)
            {
                return m_TournamentData.firstPrize.threshold;
            }
            else if (playerRank <= m_TournamentData.secondPrize.threshold)
            {
                return m_TournamentData.secondPrize.threshold - m_TournamentData.firstPrize.threshold;
            }
            else
            {
                return m_TournamentData.thirdPrize.threshold - m_TournamentData.secondPrize.threshold;
            }
        }

		public void ClaimReward(int rank)
        {
            // The prize tier comes from the rank via GetPrize.
            var prize = GetPrize(rank).prize;

            m_DataContainer.telemetryModel.TournamentClaimed();

            switch(prize.rewardType)
            {
                case EEventRewardType.CommonConsumable:
                    m_CollectableManagerModel.SpawnConsummable(m_DropRateModel.GetRandomConsumable(EConsumableRarity.Common));
                    break;
                case EEventRewardType.Fans:
                    // Fans grow in proportion to the current prestige points, truncated to int.
                    // Example: 2000 points with a rewardAmount of 0.25 adds 500.
                    m_ProgressionModel.prestigePoints += (int)(m_ProgressionModel.prestigePoints * prize.rewardAmount);
                    break;
                case EEventRewardType.HardCurrency:
                    m_CollectableManagerModel.SpawnHardCurrencyCoins((int)prize.rewardAmount);
                    break;
                case EEventRewardType.SoftCurrency:
                    // Soft currency takes the value dropped at the player's best tournament stage,
                    // applies currency multipliers, scales it by rewardAmount and spreads it
                    // evenly over 20 coins. Example: a total of 1000 gives 20 coins worth 50 each.
                    double value = prize.rewardAmount * m_CurrencyModel.ApplyMultipliers(m_ProgressionModel.GetValueDroppedForProgressionState(playerMaxLevel));
					int softCoinNumber = 20;
                    m_CollectableManagerModel.spawnSCCoinsEvent(softCoinNumber,
                        value / softCoinNumber, 0);
                    break;
                case EEventRewardType.UncommonConsumable:
                    m_CollectableManagerModel.SpawnConsummable(m_DropRateModel.GetRandomConsumable(EConsumableRarity.Uncommon));
                    break;
                case EEventRewardType.EventPoints:
                    m_CollectableManagerModel.SpawnEventPointCoins((int)prize.rewardAmount);
                    break;
            }

            // Clearing complete and setting claimed ends the cycle, so newTournamentAvailable
            // passes its first check again.
            tournamentComplete = false;
            rewardClaimed = true;

            if(onRewardClaimed != null)
            {
                m_UpdateEvents.AddEvent(delegate {
                    onRewardClaimed();

                });
            }
        }

        public void BurnoutRandomSidekick()
        {
            if (tournamentActive)
            {
                // Only purchased sidekicks that are not already burned out are candidates; if
                // there are none, nothing happens.
                List<SidekickModel> activeSidekickList = m_SidekickModelList.FindAll(x => x.isPurchased && !x.isBurnedOut);
                if (activeSidekickList.Count > 0)
                {
                    // Random.Range with int bounds excludes the upper bound, so the index lies in
                    // 0..Count-1; the burnout lasts burnoutDurationInSeconds.
                    activeSidekickList[UnityEngine.Random.Range(0, activeSidekickList.Count)].StartBurnout(TimeSpan.FromSeconds(m_TournamentData.burnoutDurationInSeconds));
                }
            }
        }

        public string GetPlayerName()
        {
            MSDK.msdk_NetworkId networkId = MSDK.msdk_NetworkId.MSDK_APPLE;

            // The name falls back in order: the MSDK_APPLE social connection, then the Unity
            // Social local user, then a localized placeholder text.
            if (MSDK.SocialConnection_IsConnected(networkId) == MSDK.MSDK_TRUE)
            {
                MSDK.msdk_UserInfo networkUser = MSDK.SocialConnection_GetInfo(networkId);
                return networkUser.username;
            }
            else if (UnityEngine.Social.localUser.authenticated)
            {
                return UnityEngine.Social.localUser.userName;
            }
            else
            {
                return HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders("$[461]");
            }
        }
    }
}
