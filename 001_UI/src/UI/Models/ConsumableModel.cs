/*
 * Runs one consumable's effect on the shared game models and keeps its timed part going across
 * frames and sessions. The activation time is stored in PersistentData, so the remaining duration
 * is always recomputed from the clock. UseConsumable and Init call ApplyEffect, which changes
 * hero, enemy, skill, sidekick or currency state, and EndEffect reverses the additive changes.
 * Both constructors hook PerFrameUpdate onto the container's onModelUpdate. That method sends
 * timer updates to the view and ends a reversible effect once it runs out. View callbacks are
 * queued on ViewUpdateEvents and never invoked directly.
 */
using Data;
using BelroLix.Domain;
using Scripts;
using System;

namespace UI.Models
{
	public class ConsumableModel
	{
		public int m_ID;

		private PersistentData m_PersistentData;
		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;

		public delegate void UpdateTimerDelegate(int index, float timer);
		public UpdateTimerDelegate updateDurationTimer;

		public delegate void OnConsumableUsed(int index, bool startTimer);
		public OnConsumableUsed onConsumableUsed;

		public delegate void OnConsumableExpired(int index);
		public OnConsumableExpired onConsumableExpired;


		/// <summary>
		/// ApplyEffect sets this for effects that EndEffect must later reverse, so PerFrameUpdate
		/// ends each of them once on expiry. It is not persisted, so after a restart only Init
		/// re-applying an active effect sets it again.
		/// </summary>
		private bool needsUndoing = false;

		/// <summary>
		/// Both constructors do the same work with the parameters in a different order, and each
		/// subscribes PerFrameUpdate as soon as the model is built.
		/// </summary>
		public ConsumableModel(int id, DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData)
		{
			m_ID = id;
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;

			m_DataContainer.onModelUpdate += PerFrameUpdate;

			m_PersistentData = persistentData;
		}

		public ConsumableModel(int id, PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents)
		{
			m_PersistentData = persistentData;
			m_ID = id;
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;

			m_DataContainer.onModelUpdate += PerFrameUpdate;
		}

		public ConsumableData m_ConsumableData => m_DataContainer.consumableData[m_ID];
		private EnemyModel m_EnemyModel => m_DataContainer.enemyModel;
		public HeroModel m_HeroModel => m_DataContainer.heroModel;
		public CurrencyModel m_CurrencyModel => m_DataContainer.currencyModel;
		public Gameplay.Models.CollectableManagerModel m_CollectableManagerModel => m_DataContainer.collectableManagerModel;
		public FormulaData m_FormulaData => m_DataContainer.formulaData;
		public ProgressionModel m_ProgressionModel => m_DataContainer.progressionModel;
		public System.Collections.Generic.List<SidekickModel> m_SidekickModelList => m_DataContainer.sidekickModelList;
		public System.Collections.Generic.List<SkillModel> m_SkillModelList => m_DataContainer.skillModelList;
		private BuffPopupModel m_BuffPopupModel => m_DataContainer.buffPopupModel;
		private GameplayModel m_GameplayModel => m_DataContainer.gameplayModel;
		private DailyDungeonModel m_DailyDungeonModel => m_DataContainer.dailyDungeonModel;
		public IdleFarmModel m_IdleFarmModel => m_DataContainer.idleFarmModel;

		/// <summary>
		/// Ends a running effect so its bonuses are removed, then sets the activation to
		/// DateTime.MinValue, which makes GetDurationRemaining return 0 and IsActive false.
		/// </summary>
		public void Rewind()
		{
			if (IsActive())
			{
				EndEffect();
			}
			needsUndoing = false;
			startOfActivation = DateTime.MinValue;
		}

		/// <summary>
		/// Re-applies an effect whose persisted activation is still within its duration. This shows
		/// the buff popup again and reruns whatever ApplyEffect does for that type.
		/// </summary>
		public void Init()
		{
			if (IsActive())
			{
				ApplyEffect();
			}
		}

		/// <summary>
		/// Duration minus the seconds since activation, clamped at 0. With MinValue the elapsed
		/// time is huge and the result is 0. After stacking, the start can lie in the future, so
		/// elapsed is negative and the result exceeds the base duration.
		/// </summary>
		public float GetDurationRemaining()
		{
			return (float)Math.Max(0, m_ConsumableData.m_EffectDuration - (DateTime.UtcNow - startOfActivation).TotalSeconds);
		}

		public bool IsActive()
		{
			return GetDurationRemaining() > 0;
		}



		string m_StartOfActivationKey = "start_of_activation_key";
		public DateTime startOfActivation
		{
			get { return m_PersistentData.GetValue(m_StartOfActivationKey, DateTime.MinValue); }
			set { m_PersistentData.SetValue(m_StartOfActivationKey, value); }
		}

		/// <summary>
		/// Timed effects queue onConsumableUsed with startTimer true and set needsUndoing. One-shot
		/// effects pass false or queue nothing, and they leave nothing to undo. Types without a
		/// case only show the popup.
		/// </summary>
		private void ApplyEffect()
		{
			m_BuffPopupModel.ShowPopup(m_ConsumableData.GetFormatedAndLocalizedInfostring(false, null), m_ConsumableData.m_ConsumableName);
			switch (m_ConsumableData.m_Effect)
			{
				case EConsumableEffect.GoldOnTap:
					{
						if (onConsumableUsed != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableUsed(m_ID, true); });
						}
						needsUndoing = true;
						break;
					}
				case EConsumableEffect.InstantDeath:
					{
						if (onConsumableUsed != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableUsed(m_ID, false); });
						}

						// With a live enemy, this deals damage equal to its remaining health;
						// otherwise it sets killOnSpawn instead.
						if (m_EnemyModel.enemyHealth > 0)
						{
							m_EnemyModel.TakeDamage(m_EnemyModel.enemyHealth, false, false, false);
						}
						else
						{
							m_EnemyModel.killOnSpawn = true;
						}
						break;
					}
				case EConsumableEffect.TapDamageBoost:
					{
						if (onConsumableUsed != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableUsed(m_ID, true); });
						}
						m_HeroModel.distortionMultiplier += m_ConsumableData.m_EffectAmount;
						needsUndoing = true;
						break;
					}
				case EConsumableEffect.ExtraFleeceChance:
					{
						if (onConsumableUsed != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableUsed(m_ID, true); });
						}
						m_EnemyModel.extraGoldenFleeceChance += m_ConsumableData.m_EffectAmount;
						needsUndoing = true;
						break;
					}
				case EConsumableEffect.ResetCooldowns:
					{
						if (onConsumableUsed != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableUsed(m_ID, false); });
						}
						m_SkillModelList.ForEach(x => x.startOfCooldown = DateTime.MinValue);
						break;
					}
				case EConsumableEffect.CritDamage:
					{
						if (onConsumableUsed != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableUsed(m_ID, true); });
						}
						m_HeroModel.criticalDamage += m_ConsumableData.m_EffectAmount;
						needsUndoing = true;
						break;
					}
				case EConsumableEffect.AddLevel:
					{
						m_HeroModel.AddBonusLevels((int)m_ConsumableData.m_EffectAmount);
						break;
					}
				case EConsumableEffect.AddLevelSidekicks:
					{
						// Each leveled sidekick gets one bonus level per loop pass, and the float
						// amount is compared with the counter, so 2 gives 2 levels and 2.5 gives
						// 3. If no sidekick is leveled, only the first one levels up, which needs
						// a non-empty list.
						if (m_SidekickModelList.Exists(x => x.level > 0))
						{
							foreach (SidekickModel sm in m_SidekickModelList)
							{
								if (sm.level > 0)
								{
									for (int i = 0; i < m_ConsumableData.m_EffectAmount; i++)
									{
										sm.AddBonusLevels(1);
									}
								}
							}
						}
						else
						{
							m_SidekickModelList[0].LevelUp();
						}
						break;
					}
				case EConsumableEffect.OneTapEnemyKill:
					{
						if (onConsumableUsed != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableUsed(m_ID, true); });
						}
						m_EnemyModel.oneTapKill = true;
						needsUndoing = true;
						break;
					}
				case EConsumableEffect.QuarterOfFans:
					{
						m_ProgressionModel.prestigePoints += (int)(m_FormulaData.CalculatePrestigeProgressReward(m_ProgressionModel.stageProgression) * m_ConsumableData.m_EffectAmount);
						break;
					}
				case EConsumableEffect.DayOfIdleGold:
					{
						int progression = (m_GameplayModel.currentState == EGameplayState.DailyBoss || m_GameplayModel.currentState == EGameplayState.DailyProgression) ? m_DailyDungeonModel.difficultyLevel : m_ProgressionModel.stageProgression;
						// Takes the larger of one day's predicted idle income and 120 * 24 = 2880
						// times one multiplied enemy drop. It then spawns 10 coins worth a tenth
						// each, so the coins sum to idleCollected.
						double idleCollected = Math.Max(m_IdleFarmModel.PredictIdleCurrencyCollected(TimeSpan.FromDays(1)), 120 * 24 * m_CurrencyModel.ApplyMultipliers(m_FormulaData.CalculateEnemyGoldDropped(progression)));
						m_CollectableManagerModel.SpawnSoftCurrencyCoins(10, idleCollected * 0.1, 0);
						break;
					}
			}
		}

		/// <summary>
		/// Stacks with a running activation. EndEffect first removes the old bonus so that
		/// ApplyEffect does not double it. Example: with a 60 s duration used 20 s ago, 40 s
		/// remain, so the start becomes now + 40 s and the remaining time reads 60 - (-40) = 100 s.
		/// </summary>
		public void UseConsumable()
		{
			if (IsActive())
			{
				EndEffect();
			}

			startOfActivation = DateTime.UtcNow.Add(TimeSpan.FromSeconds(GetDurationRemaining()));
			ApplyEffect();
		}

		/// <summary>
		/// Does nothing unless this is an active GoldOnTap. It spawns one coin worth the
		/// progression drop value (the dungeon difficulty while inDungeon) after the currency
		/// multipliers, times the effect amount. The value is multiplied by 10 more when a roll in
		/// [0, 1] falls below tenTimesGoldChance.
		/// </summary>
		public void SpawnGoldOnTap()
		{
			if (m_ConsumableData.m_Effect == EConsumableEffect.GoldOnTap && IsActive())
			{
				double potential = m_DataContainer.progressionModel.GetValueDroppedForProgressionState(!m_GameplayModel.inDungeon ? m_ProgressionModel.stageProgression : m_DailyDungeonModel.difficultyLevel);
				potential = m_DataContainer.currencyModel.ApplyMultipliers(potential);
				potential *= m_ConsumableData.m_EffectAmount;

				if (UnityEngine.Random.Range(0f, 1f) < m_DataContainer.currencyModel.tenTimesGoldChance)
				{
					potential *= 10;
				}
				m_CollectableManagerModel.SpawnSoftCurrencyCoins(1, potential, 0);
			}
		}

		/// <summary>
		/// Subtracts exactly what ApplyEffect added, so each call must match one earlier
		/// ApplyEffect of the same type or the shared stats drift. Instant effects have no case and
		/// are left unchanged.
		/// </summary>
		public void EndEffect()
		{
			switch (m_ConsumableData.m_Effect)
			{
				case EConsumableEffect.TapDamageBoost:
					{
						m_HeroModel.distortionMultiplier -= m_ConsumableData.m_EffectAmount;
						if (onConsumableExpired != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableExpired(m_ID); });
						}
						break;
					}
				case EConsumableEffect.ExtraFleeceChance:
					{
						m_EnemyModel.extraGoldenFleeceChance -= m_ConsumableData.m_EffectAmount;
						if (onConsumableExpired != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableExpired(m_ID); });
						}
						break;
					}
				case EConsumableEffect.GoldOnTap:
					{
						if (onConsumableExpired != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableExpired(m_ID); });
						}
						break;
					}
				case EConsumableEffect.CritDamage:
					{
						m_HeroModel.criticalDamage -= m_ConsumableData.m_EffectAmount;
						if (onConsumableExpired != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableExpired(m_ID); });
						}
						break;
					}
				case EConsumableEffect.OneTapEnemyKill:
					{
						m_EnemyModel.oneTapKill = false;
						if (onConsumableExpired != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableExpired(m_ID); });
						}
						break;
					}
				case EConsumableEffect.DayOfIdleGold:
					{
						if (onConsumableExpired != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableExpired(m_ID); });
						}
						break;
					}
				case EConsumableEffect.QuarterOfFans:
					{
						if (onConsumableExpired != null)
						{
							m_UpdateEvents.AddEvent(() => { onConsumableExpired(m_ID); });
						}
						break;
					}
			}
		}

		public void PerFrameUpdate()
		{
			if (IsActive() && updateDurationTimer != null)
			{
				m_UpdateEvents.AddEvent(() => { updateDurationTimer(m_ID, GetDurationRemaining()); });
			}

			// Only effects flagged by ApplyEffect are ended here. Clearing the flag keeps
			// EndEffect from running again on later frames.
			if (needsUndoing && !IsActive())
			{
				EndEffect();
				needsUndoing = false;
			}
		}
	}
}
