using System;
using BelroLix.Domain;
using Data;
using Gameplay.Models;
using Scripts;
using UnityEngine;

namespace UI.Models
{
	/// <summary>
	/// The enemy on stage. Each gameplay state change spawns the next one, with its health from the
	/// stage (or the daily challenge's difficulty) through FormulaData; taps, sidekicks and skills
	/// damage it, and its death drops its gold as coins and hands over to
	/// ProgressionModel.OnEnemyDeathFinished, which picks the next fight. Bosses must fall before
	/// their timer runs out. Its health is saved, so a restart resumes the same enemy.
	/// </summary>
	public class EnemyModel
	{
		private const string k_HealthKey = "enemy_health";
		private const string k_MaxHealthKey = "enemy_max_health";
		private const string k_IsGoldenFleeceKey = "is_golden_fleece";
		private const string k_StateKey = "enemy_state";
		private const int k_CoinsPerEnemy = 3;
		private const int k_CoinsPerBoss = 10;

		public delegate void TakeDamageEvent(double dmg, bool isCrit, bool isPlayer);
		public delegate void OnEnemySpawned(double maxHealth, bool isBoss, bool isGoldenFleece);
		public delegate void OnHealthChanged(double health, double maxHealth);
		public delegate void OnEnemyDeath(bool isBoss, bool isGoldenFleece);
		public delegate void UpdateBossTimer(float timeRemaining, float timeLimit);
		public TakeDamageEvent takeDamageEvent;
		public OnEnemySpawned onEnemySpawned;
		public OnHealthChanged onHealthChanged;
		public OnEnemyDeath onEnemyDeath;
		/// <summary>
		/// Called every frame of a boss fight.
		/// </summary>
		public UpdateBossTimer updateBossTimer;

		// Multipliers and chances that perks, sidekick skills and consumables add to; Init resets
		// them before those apply theirs. Reductions start at 1 and are subtracted from.
		public double enemyHealthReduction = 1d;
		public double bossHealthReduction = 1d;
		public float bossTimerIncrease = 1f;
		public double extraBossDamage;
		public double extraGoldenFleeceChance;
		public double extraGoldenFleeceMultiplier;
		/// <summary>
		/// The next enemy dies as it spawns (an instant death used while no enemy was alive).
		/// </summary>
		public bool killOnSpawn;
		/// <summary>
		/// Every tap kills, while the consumable lasts.
		/// </summary>
		public bool oneTapKill;

		private PersistentData m_PersistentData;
		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;

		private float m_BossTimeRemaining;
		/// <summary>
		/// Set on loading, so the first state change keeps the saved enemy; a later Init (the
		/// rewind's) does not set it again.
		/// </summary>
		private bool m_RestoreSavedEnemy = true;

		public EnemyModel(PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents)
		{
			m_PersistentData = persistentData;
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
		}

		private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
		private GameplayModel m_GameplayModel { get { return m_DataContainer.gameplayModel; } }
		private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
		private DailyDungeonModel m_DailyDungeonModel { get { return m_DataContainer.dailyDungeonModel; } }
		private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
		private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }
		private CollectableManagerModel m_CollectableManagerModel { get { return m_DataContainer.collectableManagerModel; } }

		public double enemyHealth
		{
			get { return m_PersistentData.GetValue(k_HealthKey, 0d); }
			private set { m_PersistentData.SetValue(k_HealthKey, value); }
		}

		public double enemyMaxHealth
		{
			get { return m_PersistentData.GetValue(k_MaxHealthKey, 0d); }
			private set { m_PersistentData.SetValue(k_MaxHealthKey, value); }
		}

		/// <summary>
		/// A rare regular enemy that drops several times the gold.
		/// </summary>
		public bool isGoldenFleece
		{
			get { return m_PersistentData.GetValue(k_IsGoldenFleeceKey, false); }
			private set { m_PersistentData.SetValue(k_IsGoldenFleeceKey, value); }
		}

		public bool isBoss { get { return m_GameplayModel.isBossFight; } }

		/// <summary>
		/// The stage, or the daily challenge's difficulty inside it.
		/// </summary>
		public int enemyLevel
		{
			get { return m_GameplayModel.inDungeon ? m_DailyDungeonModel.difficultyLevel : m_ProgressionModel.stageProgression; }
		}

		public float bossTimeLimit { get { return m_FormulaData.m_BossTimeLimit * bossTimerIncrease; } }

		public void Init()
		{
			enemyHealthReduction = 1d;
			bossHealthReduction = 1d;
			bossTimerIncrease = 1f;
			extraBossDamage = 0d;
			extraGoldenFleeceChance = 0d;
			extraGoldenFleeceMultiplier = 0d;
			killOnSpawn = false;
			oneTapKill = false;

			m_GameplayModel.onGameplayStateChanged -= OnGameplayStateChanged;
			m_GameplayModel.onGameplayStateChanged += OnGameplayStateChanged;
			m_DataContainer.onModelUpdate -= PerFrameUpdate;
			m_DataContainer.onModelUpdate += PerFrameUpdate;
		}

		private void OnGameplayStateChanged(EGameplayState state)
		{
			// The saved enemy is only resumed into the fight it was spawned for.
			if (m_RestoreSavedEnemy)
			{
				m_RestoreSavedEnemy = false;
				if (enemyHealth > 0d && m_PersistentData.GetValue(k_StateKey, -1) == (int)state)
				{
					m_BossTimeRemaining = bossTimeLimit;
					SendSpawnedEvent();
					return;
				}
			}

			SpawnEnemy();
		}

		/// <summary>
		/// Boss health is the stage's health times the boss multiplier; a regular enemy may turn
		/// out a golden fleece.
		/// </summary>
		private void SpawnEnemy()
		{
			bool boss = isBoss;
			double health = m_FormulaData.CalculateEnemyHealth(enemyLevel);
			health *= boss ? m_FormulaData.m_BossHealthMultiplier * bossHealthReduction : enemyHealthReduction;

			enemyMaxHealth = Math.Max(1d, Math.Ceiling(health));
			enemyHealth = enemyMaxHealth;
			isGoldenFleece = !boss && UnityEngine.Random.Range(0f, 1f) < m_FormulaData.m_GoldenFleeceChance + extraGoldenFleeceChance;
			m_PersistentData.SetValue(k_StateKey, (int)m_GameplayModel.currentState);
			m_BossTimeRemaining = bossTimeLimit;

			SendSpawnedEvent();

			if (killOnSpawn)
			{
				killOnSpawn = false;
				TakeDamage(enemyHealth, false, false, false);
			}
		}

		private void SendSpawnedEvent()
		{
			bool boss = isBoss;
			bool fleece = isGoldenFleece;
			double maxHealth = enemyMaxHealth;
			if (onEnemySpawned != null)
			{
				m_UpdateEvents.AddEvent(() => { onEnemySpawned(maxHealth, boss, fleece); });
			}
		}

		/// <summary>
		/// isPlayer marks the hero's damage (taps and skills), isTap a tap; bosses take the extra
		/// boss damage. Damage to a dead enemy is ignored.
		/// </summary>
		public void TakeDamage(double dmg, bool isCrit, bool isPlayer, bool isTap)
		{
			if (enemyHealth <= 0d)
			{
				return;
			}

			if (isBoss)
			{
				dmg *= 1d + extraBossDamage;
			}

			if (oneTapKill && isTap)
			{
				dmg = enemyHealth;
			}

			double dealt = Math.Min(dmg, enemyHealth);
			enemyHealth -= dealt;
			m_StatTrackingModel[StatTrackingData.EStatType.TotalDamageDone] += dealt;

			m_UpdateEvents.AddEvent(() =>
			{
				if (takeDamageEvent != null)
				{
					takeDamageEvent(dmg, isCrit, isPlayer);
				}
			});

			double health = enemyHealth;
			double maxHealth = enemyMaxHealth;
			if (onHealthChanged != null)
			{
				m_UpdateEvents.AddEvent(() => { onHealthChanged(health, maxHealth); });
			}

			if (enemyHealth <= 0d)
			{
				Kill();
			}
		}

		/// <summary>
		/// The gold is the stage enemy's with the currency multipliers, the boss or enemy gold
		/// bonus, the golden fleece's multiplier and the chance of ten times the gold.
		/// </summary>
		private void Kill()
		{
			bool boss = isBoss;
			bool fleece = isGoldenFleece;

			double gold = m_CurrencyModel.ApplyMultipliers(m_FormulaData.CalculateEnemyGoldDropped(enemyLevel)) * m_CurrencyModel.onlineGoldMultiplier;
			gold *= boss ? m_FormulaData.m_BossGoldMultiplier * m_CurrencyModel.bossGoldMultiplier : m_CurrencyModel.enemyGoldMultiplier;
			if (fleece)
			{
				gold *= m_FormulaData.m_GoldenFleeceGoldMultiplier + extraGoldenFleeceMultiplier;
			}
			if (UnityEngine.Random.Range(0f, 1f) < m_CurrencyModel.tenTimesGoldChance)
			{
				gold *= 10d;
			}

			int coins = boss ? k_CoinsPerBoss : k_CoinsPerEnemy;
			m_FormulaData.ComputeValueOfCoinsDropped(ref coins, gold, out double valueOfEachCoin, out int remainder);
			m_CollectableManagerModel.SpawnSoftCurrencyCoins(coins, valueOfEachCoin, remainder);

			m_StatTrackingModel[StatTrackingData.EStatType.EnemiesDefeated] += 1;
			if (boss)
			{
				m_StatTrackingModel[StatTrackingData.EStatType.BossesDefeated] += 1;
			}
			if (fleece)
			{
				m_StatTrackingModel[StatTrackingData.EStatType.GoldenFleecesDefeated] += 1;
			}

			if (onEnemyDeath != null)
			{
				m_UpdateEvents.AddEvent(() => { onEnemyDeath(boss, fleece); });
			}

			m_ProgressionModel.OnEnemyDeathFinished();
		}

		/// <summary>
		/// Runs the boss timer on the game clock; a boss still alive at zero is lost: a stage boss
		/// sends the player to the grind, the daily boss ends the challenge unfinished.
		/// </summary>
		private void PerFrameUpdate()
		{
			if (m_RestoreSavedEnemy || !isBoss || enemyHealth <= 0d)
			{
				return;
			}

			m_BossTimeRemaining -= Time.deltaTime;
			if (updateBossTimer != null)
			{
				updateBossTimer(Mathf.Max(0f, m_BossTimeRemaining), bossTimeLimit);
			}

			if (m_BossTimeRemaining <= 0f)
			{
				m_ProgressionModel.BossTimerExpired();
				if (m_GameplayModel.currentState == EGameplayState.DailyBoss)
				{
					m_DailyDungeonModel.LeaveDungeon(false);
				}
				else
				{
					m_GameplayModel.LeaveBoss();
				}
			}
		}
	}
}
