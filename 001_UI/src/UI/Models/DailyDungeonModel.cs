/*
 * Runs the daily dungeon: which dungeon applies today, the player's place in it, its difficulty
 * and the reward streak, all keyed to UTC dates and stored in PersistentData. StartDungeon
 * switches the visuals and gameplay state into the dungeon. On the first start of a UTC day it
 * also resets progress and sets the difficulty. LeaveDungeon switches back to the main
 * progression, and GrantDailyReward pays the reward for the current streak and then advances it.
 */
using System;
using Data;
using System.Collections.Generic;
using Gameplay;
using Gameplay.Models;
using BelroLix.Domain;
using Scripts;
using UnityEngine;

namespace UI.Models
{
	public class DailyDungeonModel
	{
		public delegate void OnDailyDungeonEnteredEvent(DailyDungeonData data);
		public OnDailyDungeonEnteredEvent onDailyDungeonEntered;

		public delegate void OnLeaveDungeonEvent(bool succeed);
		public OnLeaveDungeonEvent onLeaveDungeon;

		private const string k_LastDailyCompletedDateKey = "last_daily_completed_date_key";
		private const string k_LastDailyStartedDateKey = "last_daily_started_date_key";
		private const string k_ConsecutiveDaysKey = "consecutive_days_key";
		private const string k_DailyBattleProgressionKey = "daily_battle_progression_key";
		private const string k_DifficultyLevelKey = "difficulty_level_key";
		private const string k_NumberOfTimesDailyStarted = "Number_Of_Times_Daily_Dungeon_Started";


		private DataContainer m_DataContainer;
		private InventoryModel m_InventoryModel => m_DataContainer.inventoryModel;
		private CurrencyModel m_CurrencyModel => m_DataContainer.currencyModel;
		private ConsumableDropRateModel m_DropRateModel => m_DataContainer.dropRateModel;
		private ProgressionModel m_ProgressionModel => m_DataContainer.progressionModel;
		private List<DailyDungeonData> m_DailyDungeonData => m_DataContainer.dailyDungeonData;
		private DailyDungeonCommonData m_DailyDungeonCommonData => m_DataContainer.dailyDungeonCommonData;
		private GameplayModel m_GameplayModel => m_DataContainer.gameplayModel;
		private EraTransitionModel m_EraTransitionModel => m_DataContainer.eraTransitionModel;
		private StatTrackingModel m_StatTrackingModel => m_DataContainer.statTrackingModel;
		private CollectableManagerModel m_CollectableManagerModel => m_DataContainer.collectableManagerModel;
		private CrowdModel m_CrowdModel => m_DataContainer.crowdModel;
		
		private PersistentData m_PersistentData;
		private ViewUpdateEvents m_UpdateEvents;

		public DateTime lastDailyCompletedDate
		{
			get { return m_PersistentData.GetValue(k_LastDailyCompletedDateKey, DateTime.MinValue); }
			set { m_PersistentData.SetValue(k_LastDailyCompletedDateKey, value); }
		}

		public DateTime lastDailyStartedDate
		{
			get { return m_PersistentData.GetValue(k_LastDailyStartedDateKey, DateTime.MinValue); }
			set { m_PersistentData.SetValue(k_LastDailyStartedDateKey, value); }
		}

		public int consecutiveDays
		{
			// The getter writes: if the last completion was before yesterday (UTC), the stored
			// streak is reset to 0 first. Example: a completion on the 3rd read on the 5th gives
			// 0, but read on the 4th the count is kept.
			get
			{
				if(lastDailyCompletedDate.Date < DateTime.UtcNow.Date.Subtract(TimeSpan.FromDays(1)))
				{
					m_PersistentData.SetValue(k_ConsecutiveDaysKey, 0);
				}

				return m_PersistentData.GetValue(k_ConsecutiveDaysKey, 0);
			}

			set { m_PersistentData.SetValue(k_ConsecutiveDaysKey, value); }
		}

		public int dailyBattleProgression
		{
			get { return m_PersistentData.GetValue(k_DailyBattleProgressionKey, 0); }
			set { m_PersistentData.SetValue(k_DailyBattleProgressionKey, value); }
		}

		/// <summary>
		/// Defaults to 1 until StartDungeon sets it.
		/// </summary>
		int baseDifficultyLevel
		{
			get { return m_PersistentData.GetValue(k_DifficultyLevelKey, 1); }
			set { m_PersistentData.SetValue(k_DifficultyLevelKey, value); }
		}

		/// <summary>
		/// Each battle index adds its own extra levels on top of the base difficulty.
		/// </summary>
		public int difficultyLevel => baseDifficultyLevel + currentDailyDungeonData.extraDifficultyLevels[dailyBattleProgression];

		/// <summary>
		/// Chosen by the UTC day of the month modulo the dungeon count; for example, the 17th with
		/// 5 dungeons picks index 2.
		/// </summary>
		public DailyDungeonData currentDailyDungeonData => m_DailyDungeonData[DateTime.UtcNow.Day % m_DailyDungeonData.Count];
		public bool dailyDungeonStarted => lastDailyStartedDate.Date == DateTime.UtcNow.Date;

		public TimeSpan timeRemaining
		{
			get
			{
				// Time left until the next UTC midnight, for example 5 h 30 min at 18:30.
				return TimeSpan.FromDays(1).Subtract(DateTime.UtcNow.TimeOfDay);
			}
		}

		public bool isFightingBoss => dailyBattleProgression == currentDailyDungeonData.enemyDataList.Count - 1;

		public bool isComplete => dailyBattleProgression >= currentDailyDungeonData.enemyDataList.Count && lastDailyCompletedDate.Date == DateTime.UtcNow.Date;

		public EnemyData currentEnemyData => currentDailyDungeonData.enemyDataList[dailyBattleProgression];

		public EventReward reward => m_DailyDungeonCommonData.rewards[consecutiveDays];

		public DailyDungeonModel(DataContainer dataContainer, PersistentData persistentData, ViewUpdateEvents updateEvents)
		{
			m_DataContainer = dataContainer;
			m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;
		}

		/// <summary>
		/// The reward is read from the streak before the streak is advanced below.
		/// </summary>
		public void GrantDailyReward()
		{
			EventReward reward = m_DailyDungeonCommonData.rewards[consecutiveDays];
			m_DataContainer.telemetryModel.DailyCompleted();

			switch (reward.rewardType)
			{
				case EEventRewardType.CommonConsumable:
				{
					m_CollectableManagerModel.SpawnConsummable(m_DropRateModel.GetRandomConsumable(EConsumableRarity.Common));
					break;
				}
				case EEventRewardType.Fans:
				{
					// Adds a fraction of the current prestige points: 200 points with an amount of
					// 0.25 add 50.
					m_ProgressionModel.prestigePoints += (int)(m_ProgressionModel.prestigePoints * reward.rewardAmount);
					break;
				}
				case EEventRewardType.HardCurrency:
				{
					m_CollectableManagerModel.SpawnHardCurrencyCoins((int) reward.rewardAmount);
					break;
				}
				case EEventRewardType.SoftCurrency:
				{
					// Prices soft currency at the base difficulty plus the last battle's extra
					// levels, then spawns it as 20 coins worth a twentieth each.
					int progression = baseDifficultyLevel + currentDailyDungeonData.extraDifficultyLevels[currentDailyDungeonData.extraDifficultyLevels.Count - 1];
					double value = reward.rewardAmount * m_CurrencyModel.ApplyMultipliers(m_ProgressionModel.GetValueDroppedForProgressionState(progression));
					m_CollectableManagerModel.spawnSCCoinsEvent(20 , value / 20, 0);
					break;
				}
				case EEventRewardType.UncommonConsumable:
				{
					m_CollectableManagerModel.SpawnConsummable(m_DropRateModel.GetRandomConsumable(EConsumableRarity.Uncommon));
					break;
				}
				case EEventRewardType.EventPoints:
				{
					m_CollectableManagerModel.SpawnEventPointCoins((int)reward.rewardAmount);
					break;
				}
			}

			// The date is written before the increment so that the consecutiveDays getter sees
			// today and does not reset the streak. When the streak reaches the reward count it
			// wraps to 0, so with 7 rewards the seventh completion starts the cycle over at index
			// 0.
			lastDailyCompletedDate = DateTime.UtcNow;
			consecutiveDays += 1;
			if(consecutiveDays % m_DailyDungeonCommonData.rewards.Count == 0)
			{
				consecutiveDays = 0;
			}

			m_StatTrackingModel[Data.StatTrackingData.EStatType.DailyDungeonsFinished] += 1;
		}

		public void LeaveDungeon(bool succeed = false)
		{
			m_EraTransitionModel.TriggerEraTransition(m_ProgressionModel.currentEra.eraFullName);
			m_CrowdModel.SetCrowdColor(m_ProgressionModel.currentEra.crowdTintColor);
			m_ProgressionModel.onEraChangedEvent?.Invoke(m_ProgressionModel.currentEra);
			// Returns to Idle while the main stage still has regular enemies left, otherwise to
			// Boss.
			m_GameplayModel.SetGameplayState((m_ProgressionModel.battleProgression < m_ProgressionModel.enemiesPerStage ? EGameplayState.Idle : EGameplayState.Boss));

			if (onLeaveDungeon != null)
			{
				m_UpdateEvents.AddEvent(() => { onLeaveDungeon(succeed); });
			}
		}

		public void StartDungeon()
		{
			// Counts starts in PersistentData and reports the count to telemetry. On the first
			// start of a new UTC day the counter is set to 0 after being reported.
			int dailyStartedCount = m_PersistentData.GetValue(k_NumberOfTimesDailyStarted, 0);
			dailyStartedCount++;
			m_PersistentData.SetValue(k_NumberOfTimesDailyStarted, dailyStartedCount);
			m_DataContainer.telemetryModel.DailyStart(dailyStartedCount); 

			if (onDailyDungeonEntered != null)
			{
				m_UpdateEvents.AddEvent(() => { onDailyDungeonEntered(currentDailyDungeonData); });
			}
			
			m_EraTransitionModel.TriggerEraTransition(currentDailyDungeonData.eraFullName);
			m_CrowdModel.SetCrowdColor(currentDailyDungeonData.crowdTintColor);

			if (!dailyDungeonStarted)
			{
				dailyBattleProgression = 0;
				// The difficulty is the highest gig reached times the dungeon's factor, truncated
				// and not below its minimum: 80 * 0.5 = 40 against a minimum of 10 gives 40.
				baseDifficultyLevel = Mathf.Max(currentDailyDungeonData.minStartingDifficultyLevel, (int)(m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestGigReached] * currentDailyDungeonData.startingLevelFactor));
				lastDailyStartedDate = DateTime.UtcNow;
				m_PersistentData.SetValue(k_NumberOfTimesDailyStarted, 0);
			}
			
			// Resumes as DailyBoss when progression is on or past the last enemy, otherwise as
			// DailyProgression.
			m_GameplayModel.SetGameplayState((dailyBattleProgression < currentDailyDungeonData.enemyDataList.Count - 1 ? EGameplayState.DailyProgression : EGameplayState.DailyBoss));
		}
	}
}
