/*
 * Tracks the player's place in the campaign (era, stage, and enemies beaten in the current stage)
 * plus prestige points, and stores each one in persistent data, so every read and write of those
 * properties goes straight to the key-value store. OnEnemyDeathFinished drives the flow: it reads
 * the gameplay model's current state, advances the counters and picks the next state. It reaches
 * the other models through the shared data container rather than holding them itself. Listeners
 * are never invoked directly; their calls are wrapped in closures and handed to the view update
 * events object. Init resets the modifiers and the crowd tint, and Rewind sends progress back to
 * the first era.
 */
using System.Collections.Generic;
using UnityEngine;
using Data;
using Gameplay.Models;

namespace UI.Models
{
    public class ProgressionModel
    {
        public delegate void StageChangedEvent(int stage);
        public delegate void EnemyDeathCB(double softCurrencyReward, int numSoftCurrencyObjs);
        public delegate void EraChangedCB(EraData currentEra);
        public delegate void OnPrestigePointsChangedEvent(int prestigePoints);
        public delegate void OnBossTimerExpired();

        /// <summary>
        /// Each string is the storage key for one of the persisted properties below, so the four
        /// must stay distinct or two properties would share one stored value.
        /// </summary>
        private string m_KeyBattleProgression = "battle_progression";
        private string m_KeyStageProgression = "stage_progression";
        private string m_KeyEraProgression = "era_progression";
        private string m_KeyPrestigePoints = "prestige_points";

        private BelroLix.Domain.PersistentData m_PersistentData;
		private Scripts.ViewUpdateEvents m_UpdateEvents;

        private DataContainer m_DataContainer;

        public StageChangedEvent onStageChanged;
        public EnemyDeathCB onEnemyDeathCB;
        public EraChangedCB onEraChangedEvent;
        public EraChangedCB onStartGameEvent;
        public OnPrestigePointsChangedEvent onPrestigePointsChanged;
        /// <summary>
        /// Modifiers set from outside this class. Init puts prestigeBonus, prestigeValueBonus,
        /// enemiesPerStageReduction and startingStageIncrease back to these starting values, but
        /// not perkCostReduction. enemiesPerStage uses enemiesPerStageReduction, and Rewind uses
        /// startingStageIncrease.
        /// </summary>
        public double prestigeBonus = 1;
        public double perkCostReduction = 1;
        public double prestigeValueBonus = 0;
        public int enemiesPerStageReduction = 0;
        public int startingStageIncrease = 0;
        public OnBossTimerExpired onBossTimerExpired;

		private Assets.Scripts.Online.Controllers.IOnlineController m_OnlineService;

        public ProgressionModel(BelroLix.Domain.PersistentData persistentData, DataContainer dCont, Scripts.ViewUpdateEvents updateEvents, Assets.Scripts.Online.Controllers.IOnlineController onlineService)
        {
			m_PersistentData = persistentData;
            m_DataContainer = dCont;
            m_UpdateEvents = updateEvents;
			m_OnlineService = onlineService;
        }

        private List<EraData> m_EraDataList
        {
            get
            {
                return m_DataContainer.eraDataList;
            }
        }

        private FormulaData m_FormulaData
        {
            get
            {
                return m_DataContainer.formulaData;
            }
        }

        private EnemyModel m_EnemyModel
        {
            get
            {
                return m_DataContainer.enemyModel;
            }
        }

        private HeroModel m_HeroModel
        {
            get
            {
                return m_DataContainer.heroModel;
            }
        }

        private CrowdModel m_CrowdModel
        {
            get
            {
                return m_DataContainer.crowdModel;
            }
        }

        private StatTrackingModel m_StatTrackingModel
        {
            get
            {
                return m_DataContainer.statTrackingModel;
            }
        }

        private GameplayModel m_GameplayModel
        {
            get
            {
                return m_DataContainer.gameplayModel;
            }
        }

        private DailyDungeonModel m_DailyDungeonModel
        {
            get
            {
                return m_DataContainer.dailyDungeonModel;
            }
        }

        private EraTransitionModel m_EraTransitionModel
        {
            get
            {
                return m_DataContainer.eraTransitionModel;
            }
        }

        /// <summary>
        /// Indexes the era list with the stored eraProgression and no bounds check, so a stored
        /// value outside 0..Count-1 makes the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public EraData currentEra
        {
            get
            {
                return m_DataContainer.eraDataList[eraProgression];
            }
        }

        /// <summary>
        /// Wraps forward. With 4 eras and eraProgression 3, the check 4 &lt; 4 fails and era 0 is
        /// returned.
        /// </summary>
        public EraData nextEra
        {
            get
            {
                if(eraProgression + 1 < m_DataContainer.eraDataList.Count)
                {
                    return m_EraDataList[eraProgression + 1];
                }
                else
                {
                    return m_EraDataList[0];
                }
            }
        }

        /// <summary>
        /// Wraps backward. At eraProgression 0 it returns the last era in the list.
        /// </summary>
        public EraData previousEra
        {
            get
            {
                if (eraProgression - 1 >= 0)
                {
                    return m_EraDataList[eraProgression - 1];
                }
                else
                {
                    return m_EraDataList[m_EraDataList.Count - 1];
                }
            }
        }

        /// <summary>
        /// Counts enemies defeated in the current stage. It defaults to 0 and is reset to 0
        /// whenever the stage advances or Rewind runs.
        /// </summary>
        public int battleProgression
        {
            get
            {
                return m_PersistentData.GetValue(m_KeyBattleProgression, 0);
            }
            set
            {
                m_PersistentData.SetValue(m_KeyBattleProgression, value);
            }
        }

        /// <summary>
        /// The stage number defaults to 1, not 0, so a fresh save starts on stage 1.
        /// </summary>
        public int stageProgression
        {
            get
            {
                return m_PersistentData.GetValue(m_KeyStageProgression, 1);
            }
            set
            {
                m_PersistentData.SetValue(m_KeyStageProgression, value);
            }
        }

        public int eraProgression
        {
            get
            {
                return m_PersistentData.GetValue(m_KeyEraProgression, 0);
            }
            set
            {
                m_PersistentData.SetValue(m_KeyEraProgression, value);
            }
        }

        public int prestigePoints
        {
            get
            {
                return m_PersistentData.GetValue(m_KeyPrestigePoints, 0);
            }
            set
            {
                // The notification is queued with the new value before the store is written.
                if(onPrestigePointsChanged != null)
                {
                    m_UpdateEvents.AddEvent(() =>
                    {
                        onPrestigePointsChanged(value);
                    });
                }

                // The getter still returns the old stored value here because SetValue comes later.
                // For example, dropping from 500 to 0 adds 500 to FansSacrificed.
                if(value < prestigePoints)
                {
                    //this is a hardreset, update the total fans that was sacraficed
                    m_StatTrackingModel[StatTrackingData.EStatType.FansSacrificed] += (prestigePoints - value);
                }

                m_PersistentData.SetValue(m_KeyPrestigePoints, value);
                // The crowd size is refreshed only after the new value is stored, and MaxFans then
                // keeps whichever is larger, the new value or the recorded maximum.
                m_CrowdModel.SetCrowdSize();
                m_StatTrackingModel[StatTrackingData.EStatType.MaxFans] = System.Math.Max(prestigePoints, m_StatTrackingModel[StatTrackingData.EStatType.MaxFans]);
            }
        }

        /// <summary>
        /// The base count minus the reduction, with no lower bound. For example, a base of 10 with
        /// a reduction of 2 gives 8 enemies per stage.
        /// </summary>
        public int enemiesPerStage
        {
            get
            {
                return m_FormulaData.m_BaseEnemiesPerStage - enemiesPerStageReduction;
            }
        }

        public void Init()
        {
            prestigeBonus = 1;
            prestigeValueBonus = 0;
            enemiesPerStageReduction = 0;
            startingStageIncrease = 0;
            // Reads currentEra, so eraProgression must already hold a valid index when Init runs.
            m_DataContainer.crowdModel.SetCrowdColor(currentEra.crowdTintColor);
        }


        public void Rewind()
        {
            // The stage restarts at 1 plus the bonus. For example, a startingStageIncrease of 4
            // puts the player on stage 5.
            stageProgression = (1 + startingStageIncrease);
            eraProgression = 0;
            battleProgression = 0;

            if (onEraChangedEvent != null)
            {
                m_UpdateEvents.AddEvent(() =>
                {
                    onEraChangedEvent(currentEra);
                });
            }

            m_CrowdModel.SetCrowdColor(currentEra.crowdTintColor);

            if (onStageChanged != null)
            { 
				m_UpdateEvents.AddEvent(() =>
				{
					// Listeners receive 0 here, not the stage number that was just stored.
					onStageChanged(0);
				});
            }
        }

        /// <summary>
        /// Delegates straight to the formula data.
        /// </summary>
        public double GetValueDroppedForProgressionState(int level)
        {
            return m_FormulaData.CalculateEnemyGoldDropped(level);
        }

        public void OnEnemyDeathFinished()
        {
            switch (m_GameplayModel.currentState)
            {
                case EGameplayState.Progression:
                    {
                        // Min keeps the count from ever going above enemiesPerStage. With 8 per
                        // stage and 7 beaten, the count becomes 8 and the boss branch is taken.
                        battleProgression = Mathf.Min(enemiesPerStage, battleProgression + 1);

                        if (battleProgression >= enemiesPerStage)
                        {
                            //5th stage boss or mini boss
                            m_GameplayModel.SetGameplayState(((stageProgression % 5 == 0) ? EGameplayState.MainBoss : EGameplayState.MiniBoss));
                        }
                        else
                        {
                            m_GameplayModel.SetGameplayState(EGameplayState.Progression);
                        }
                        break;
                    }
                case EGameplayState.MainBoss:
					{
						// The check runs before the stage is incremented, so it tests the stage
						// just cleared. Clearing stage 10 calls SetEra and then moves on to stage
						// 11.
						if(stageProgression % 5 == 0)
						{
							//clear era
							SetEra(eraProgression + 1);
						}

                        //main and mini boss progress to next stage
                        stageProgression += 1;
                        battleProgression = 0;
                        if (onStageChanged != null)
                        {
                            m_UpdateEvents.AddEvent(() =>
                            {
                                // The lambda reads stageProgression when it runs, not when it is
                                // queued, so it reports whatever the stored value is at that
                                // moment.
                                onStageChanged(stageProgression);
                            });
                        }

						// Publishes the new stage number as a string to the leaderboard under the
						// key supplied by the online service.
						m_OnlineService.PublishRecordOnStoreLeaderboard((status) =>
						{
							OnLeaderboardRequestComplete(status);
						}, m_OnlineService.GetHighestLevelReachedKey(), stageProgression.ToString());

                        m_GameplayModel.SetGameplayState(EGameplayState.Progression);
                        break;
                    }
                case EGameplayState.MiniBoss:
                    {
                        //main and mini boss progress to next stage
                        stageProgression += 1;
                        battleProgression = 0;
                        if (onStageChanged != null)
                        {
                            m_UpdateEvents.AddEvent(() =>
                            {
                                onStageChanged(stageProgression);
                            });
                        }

						m_OnlineService.PublishRecordOnStoreLeaderboard((status) =>
						{
							OnLeaderboardRequestComplete(status);
						}, m_OnlineService.GetHighestLevelReachedKey(), stageProgression.ToString());

                        m_GameplayModel.SetGameplayState(EGameplayState.Progression);
                        break;
                    }
                case EGameplayState.Grind:
                    {
                        // Grind sets the same state again and leaves the stage and battle counters
                        // untouched.
                        m_GameplayModel.SetGameplayState(EGameplayState.Grind);
                        break;
                    }
                case EGameplayState.DailyProgression:
                    {
                        // The counter is incremented before the comparison. The boss comes when it
                        // reaches the last index of enemyDataList, so with 5 entries the switch to
                        // DailyBoss happens once the counter equals 4.
                        if((++m_DailyDungeonModel.dailyBattleProgression) == m_DailyDungeonModel.currentDailyDungeonData.enemyDataList.Count - 1)
                        {
                            m_GameplayModel.SetGameplayState(EGameplayState.DailyBoss);
                        }
                        else
                        {
                            m_GameplayModel.SetGameplayState(EGameplayState.DailyProgression);
                        }
                        break;
                    }
                case EGameplayState.DailyBoss:
                    {
                        //leave daily from here
                        ++m_DailyDungeonModel.dailyBattleProgression;
                        m_DailyDungeonModel.LeaveDungeon(true);
                        break;
                    }
                default:
                    {
                        // An unknown state is only logged, and the gameplay state is left as it
                        // was.
                        Debug.LogError("Invalid Gameplay State");
                        break;
                    }
            }

        }

		private void OnLeaderboardRequestComplete(BelroLix.Houston.Services.AsynCallStatus status)
		{
		}

        /// <summary>
        /// Only a value exactly one past the last era wraps to 0. With 4 eras, SetEra(4) stores 0.
        /// </summary>
        public void SetEra(int era)
        {
            eraProgression = era;

            if (eraProgression == m_DataContainer.eraDataList.Count)
            {
                eraProgression = 0;
            }

            if (onEraChangedEvent != null)
            {
                m_UpdateEvents.AddEvent(() =>
                {
                    onEraChangedEvent(currentEra);
                });
            }

            m_CrowdModel.SetCrowdColor(currentEra.crowdTintColor);

            // The era transition gets the full name of the era now current, after any wrap.
            m_EraTransitionModel.TriggerEraTransition(currentEra.eraFullName);

            // ErasCleared goes up on every call, including a wrap back to the first era.
            m_StatTrackingModel[StatTrackingData.EStatType.ErasCleared] += 1;
        }

        /// <summary>
        /// Only queues the listeners; this method changes no progression state itself.
        /// </summary>
        public void BossTimerExpired()
        {
            if (onBossTimerExpired != null)
            {
                m_UpdateEvents.AddEvent(() =>
                {
                    onBossTimerExpired();
                });
            }
        }
    }
}
