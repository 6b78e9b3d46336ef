using BelroLix.Domain;
using Data;
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// Which fight is on: regular enemies, a mini or main boss, the grind after a lost boss fight,
	/// or the daily challenge. The state is saved, so a restart resumes the same kind of fight.
	/// </summary>
	public class GameplayModel
	{
		private const string k_GameplayStateKey = "gameplay_state";

		public delegate void OnGameplayStateChanged(EGameplayState state);
		/// <summary>
		/// Called straight away, not queued: every call starts the next fight, and the enemy model
		/// spawns that fight's enemy from it. DataContainer calls it once after loading.
		/// </summary>
		public OnGameplayStateChanged onGameplayStateChanged;

		private PersistentData m_PersistentData;
		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;

		public GameplayModel(DataContainer dCont, PersistentData persistentData, ViewUpdateEvents updateEvents)
		{
			m_DataContainer = dCont;
			m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;
		}

		private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
		private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

		public EGameplayState currentState
		{
			get { return (EGameplayState)m_PersistentData.GetValue(k_GameplayStateKey, (int)EGameplayState.Progression); }
			private set { m_PersistentData.SetValue(k_GameplayStateKey, (int)value); }
		}

		public bool inDungeon
		{
			get { return currentState == EGameplayState.DailyProgression || currentState == EGameplayState.DailyBoss; }
		}

		public bool isBossFight
		{
			get { return currentState == EGameplayState.MainBoss || currentState == EGameplayState.MiniBoss || currentState == EGameplayState.DailyBoss; }
		}

		/// <summary>
		/// Settles the saved state: a daily challenge left running on an earlier day goes back to
		/// the regular progression, since the challenge it belonged to is gone.
		/// </summary>
		public void Init()
		{
			if (inDungeon && !m_DataContainer.dailyDungeonModel.dailyDungeonStarted)
			{
				currentState = EGameplayState.Progression;
			}
		}

		/// <summary>
		/// Setting the same state again starts the next fight of that kind.
		/// </summary>
		public void SetGameplayState(EGameplayState state)
		{
			currentState = state;

			if (!inDungeon)
			{
				m_StatTrackingModel[StatTrackingData.EStatType.HighestGigReached] = System.Math.Max(m_StatTrackingModel[StatTrackingData.EStatType.HighestGigReached], m_ProgressionModel.stageProgression);
			}

			if (onGameplayStateChanged != null)
			{
				onGameplayStateChanged(currentState);
			}
		}

		/// <summary>
		/// The fight boss button: from the grind, the stage's boss again (a main boss every fifth
		/// stage).
		/// </summary>
		public void FightBoss()
		{
			if (currentState == EGameplayState.Grind)
			{
				SetGameplayState(m_ProgressionModel.stageProgression % 5 == 0 ? EGameplayState.MainBoss : EGameplayState.MiniBoss);
			}
		}

		/// <summary>
		/// A boss fight given up or lost: regular enemies of the stage until the player fights the
		/// boss again.
		/// </summary>
		public void LeaveBoss()
		{
			if (currentState == EGameplayState.MainBoss || currentState == EGameplayState.MiniBoss)
			{
				SetGameplayState(EGameplayState.Grind);
			}
		}

		public void Rewind()
		{
			SetGameplayState(EGameplayState.Progression);
		}
	}
}
