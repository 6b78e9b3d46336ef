using System;
using BelroLix.Domain;
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// Gold the sidekicks earn while the game is away: from the saved time the player was last
	/// seen, they go on defeating the stage's enemies at their total DPS.
	/// </summary>
	public class IdleFarmModel
	{
		private const string k_DateTimeKey = "date_time";

		public delegate void OnIdleGoldAwarded();
		public OnIdleGoldAwarded onIdleGoldAwarded;

		private PersistentData m_PersistentData;
		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;

		public IdleFarmModel(PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents)
		{
			m_PersistentData = persistentData;
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
		}

		private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
		private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }

		/// <summary>
		/// When the player was last in the game (UTC); AppLayer sets it on every save.
		/// </summary>
		public DateTime dateTime
		{
			get { return m_PersistentData.GetValue(k_DateTimeKey, DateTime.MinValue); }
			set { m_PersistentData.SetValue(k_DateTimeKey, value); }
		}

		/// <summary>
		/// Seconds away and the gold earned in them, from the last ComputeIdleCurrencyCollected.
		/// </summary>
		public double timeSpentIdle { get; private set; }
		public double IdleCurrencyAccumulated { get; private set; }

		/// <summary>
		/// Starts the clock on a save that has never been closed.
		/// </summary>
		public void Init()
		{
			if (dateTime == DateTime.MinValue)
			{
				dateTime = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Counts the time since dateTime and moves dateTime to now, so the same time away is
		/// never paid twice. A save never closed has no time away.
		/// </summary>
		public void ComputeIdleCurrencyCollected()
		{
			DateTime now = DateTime.UtcNow;
			timeSpentIdle = dateTime == DateTime.MinValue ? 0d : Math.Max(0d, (now - dateTime).TotalSeconds);
			IdleCurrencyAccumulated = PredictIdleCurrencyCollected(TimeSpan.FromSeconds(timeSpentIdle));
			dateTime = now;
		}

		/// <summary>
		/// Enemies defeated = total sidekick DPS * seconds / the stage enemy's health, each paying the
		/// stage enemy's gold with the currency multipliers.
		/// </summary>
		public double PredictIdleCurrencyCollected(TimeSpan time)
		{
			int stage = m_DataContainer.progressionModel.stageProgression;
			double enemyHealth = m_FormulaData.CalculateEnemyHealth(stage) * m_DataContainer.enemyModel.enemyHealthReduction;
			double enemiesDefeated = m_DataContainer.sidekickMenuModel.totalSidekickDps * time.TotalSeconds / enemyHealth;
			double goldPerEnemy = m_CurrencyModel.ApplyMultipliers(m_FormulaData.CalculateEnemyGoldDropped(stage)) * m_CurrencyModel.enemyGoldMultiplier;
			return enemiesDefeated * goldPerEnemy;
		}

		/// <summary>
		/// Tells the idle gold onboarding to offer the gold; the handler is looked up when the queue
		/// runs, since this is first sent while the game is still starting.
		/// </summary>
		public void SendGoldAwardedEvent()
		{
			m_UpdateEvents.AddEvent(() =>
			{
				if (onIdleGoldAwarded != null)
				{
					onIdleGoldAwarded();
				}
			});
		}
	}
}
