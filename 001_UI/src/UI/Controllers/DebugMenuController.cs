/*
 * Drives a developer menu that edits values held by the data container's models: currency, event
 * points, stage, fans, daily dungeon streak, tournament timing, sidekick burnouts and ghost
 * recordings. Sliders set values outright. The increase and decrease buttons step soft currency,
 * hard currency and fans by factors of ten, and event points and stage by one. Each change calls
 * UpdateView, which builds a ViewData snapshot and pushes it to the view, but only while the
 * menu's GameObject is active. Currency and ghost-recording events from the models are also routed
 * to UpdateView, so the menu follows changes made elsewhere.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI.Models;
using UI.Views;
using Data;
using System.Linq;

namespace UI.Controllers
{
	public class DebugMenuController
	{
		private DebugMenuView m_MainView;
		private DataContainer m_DataContainer;
		/// <summary>
		/// Set by the stage controls and consumed by the next visible UpdateView; while the menu is
		/// hidden the stage restart stays pending.
		/// </summary>
		private bool m_StageChanged = false;

		public DebugMenuController(DataContainer dataContainer, DebugMenuView dbView)
		{
			m_DataContainer = dataContainer;
			m_MainView = dbView;

			// The event arguments are ignored; every event just triggers a refresh.
			m_CurrencyModel.onSoftCurrencyChangedEvent += (t) => UpdateView();
			m_CurrencyModel.onHardCurrencyChangedEvent += (t) => UpdateView();
			m_GhostModel.onRecordingStarted += UpdateView;
			m_GhostModel.onRecordingFinished += (BelroLix.Houston.DataModel.LeaderboardScore houstonLeaderboardScore) => UpdateView();
			m_CurrencyModel.onEventPointsChanged += (t) => UpdateView();

			m_MainView.softCurrencySlider.onValueChanged.AddListener(OnSCChanged);
			m_MainView.increaseSCButton.onClick.AddListener(IncreaseSC);
			m_MainView.decreaseSCButton.onClick.AddListener(DecreaseSC);

			m_MainView.hardCurrencySlider.onValueChanged.AddListener(OnHCChanged);
			m_MainView.increaseHCButton.onClick.AddListener(IncreaseHC);
			m_MainView.decreaseHCButton.onClick.AddListener(DecreaseHC);

			m_MainView.eventPointsSlider.onValueChanged.AddListener(OnEventPointsChanged);
			m_MainView.increaseEventPointsButton.onClick.AddListener(IncreaseEventPoints);
			m_MainView.decreaseEventPointsButton.onClick.AddListener(DecreaseEventPoints);

			m_MainView.stageSlider.onValueChanged.AddListener(OnStageChanged);
			m_MainView.increaseStageButton.onClick.AddListener(IncreaseStage);
			m_MainView.decreaseStageButton.onClick.AddListener(DecreaseStage);

			m_MainView.fansSlider.onValueChanged.AddListener(OnFansChanged);
			m_MainView.increaseFansButton.onClick.AddListener(IncreaseFans);
			m_MainView.decreaseFansButton.onClick.AddListener(DecreaseFans);

			m_MainView.dailyDungeonsDoneSlider.onValueChanged.AddListener(OnDungeonChanged);
			m_MainView.resetDailyDungeonButton.onClick.AddListener(ResetDungeon);
			m_MainView.resetTournamentButton.onClick.AddListener(ResetTournament);
			m_MainView.startNewTournamentButton.onClick.AddListener(StartNewTournament);
			m_MainView.finishBurnoutButton.onClick.AddListener(FinishBurnout);
			m_MainView.startBurnoutButton.onClick.AddListener(StartRandomBurnout);
			m_MainView.startRecordingGhostButton.onClick.AddListener(StartNewRecording);
			m_MainView.uploadGhostButton.onClick.AddListener(PostCurrentRecording);
			m_MainView.backButton.onClick.AddListener(HideView);
			// Initial refresh, which returns early if the view's GameObject starts inactive.
			UpdateView();
		}

		private HeroModel			m_MainHeroModel			{ get { return m_DataContainer.heroModel; } }
		private CurrencyModel		m_CurrencyModel			{ get { return m_DataContainer.currencyModel; } }
		private List<SkillModel>	m_SkillModelList		{ get { return m_DataContainer.skillModelList; } }
		private List<SidekickModel> m_SidekickModelList		{ get { return m_DataContainer.sidekickModelList; } }
		private ProgressionModel	m_ProgressionModel		{ get { return m_DataContainer.progressionModel; } }
		private GameplayModel		m_GameplayModel			{ get { return m_DataContainer.gameplayModel; } }
		private DailyDungeonModel	m_DailyDungeonModel { get { return m_DataContainer.dailyDungeonModel; } }
		private TournamentModel		m_TournamentModel		{ get { return m_DataContainer.tournamentModel; } }
		private TournamentData		m_TournamentData		{ get { return m_DataContainer.tournamentData; } }
		private TournamentGhostRecordingModel m_GhostModel	{ get { return m_DataContainer.ghostModel; } }

		public void ShowView()
		{
			m_MainView.gameObject.SetActive(true);
			UpdateView();
		}

		public void HideView()
		{
			m_MainView.gameObject.SetActive(false);
		}

		private void StartNewTournament()
		{
			// The debug tournament flag is raised only when some network is reachable; otherwise
			// the press does nothing.
			if (Application.internetReachability != NetworkReachability.NotReachable) 
			{
				m_TournamentModel.debugTournamentAvailable = true;
			}
		}

		private void UpdateView()
		{
			// Refreshes are skipped while the menu is hidden; ShowView refreshes once it is active
			// so the first frame shows current values.
			if(!m_MainView.gameObject.activeSelf)
			{
				return;
			}
			DebugMenuView.ViewData data = new DebugMenuView.ViewData();
			data.scAmount = m_CurrencyModel.softCurrency;
			data.hcAmount = m_CurrencyModel.hardCurrency;
			data.eventPoints = m_CurrencyModel.eventPoints;
			data.stage = m_DataContainer.progressionModel.stageProgression;
			data.fans = m_ProgressionModel.prestigePoints;
			data.dailyDungeonsDone = m_DailyDungeonModel.consecutiveDays;
			data.isRecording = m_GhostModel.recording;

			// Applies a stage change once: battle progression goes to 0, the state returns to
			// Progression and OnEnemyDeathFinished is called, then the flag is cleared. data.stage
			// was read before this, so it holds the value set by the control.
			if(m_StageChanged)
			{
				m_DataContainer.progressionModel.battleProgression = 0;
				m_DataContainer.gameplayModel.SetGameplayState(EGameplayState.Progression);
				m_DataContainer.progressionModel.OnEnemyDeathFinished();
				m_StageChanged = false;
			}

			m_MainView.UpdateView(data);
		}

		public void IncreaseSC()
		{
			// Zero or below steps to 1 first, since multiplying 0 by 10 would stay 0, e.g. 0 -> 1
			// -> 10 -> 100.
			if(m_CurrencyModel.softCurrency <= 0) 
			{
				m_CurrencyModel.softCurrency = 1;
			}
			else
			{
				m_CurrencyModel.softCurrency *= 10;
			}
			UpdateView();
		}

		public void DecreaseSC()
		{
			// From 10 upward the value is multiplied by 0.1; anything below 10 is set to 0, e.g.
			// 150 -> 15 -> 1.5 -> 0.
			if(m_CurrencyModel.softCurrency >= 10)
			{
				m_CurrencyModel.softCurrency *= 0.1;
			}
			else
			{
				m_CurrencyModel.softCurrency = 0;
			}
			UpdateView();
		}

		public void IncreaseHC()
		{
			if(m_CurrencyModel.hardCurrency <= 0)
			{
				m_CurrencyModel.hardCurrency = 1;
			}
			else
			{
				// Capped at 10000, so 5000 becomes 10000, not 50000.
				m_CurrencyModel.hardCurrency = Mathf.Min(10000, m_CurrencyModel.hardCurrency * 10);
			}
			UpdateView();
		}

		public void DecreaseHC()
		{
			if(m_CurrencyModel.hardCurrency >= 10)
			{
				// The cast truncates, so 57 becomes 5; values below 10 become 0.
				m_CurrencyModel.hardCurrency = (int)(m_CurrencyModel.hardCurrency * 0.1);
			}
			else
			{
				m_CurrencyModel.hardCurrency = 0;
			}
			UpdateView();
		}

		public void IncreaseEventPoints()
		{
			m_CurrencyModel.eventPoints += 1;
			UpdateView();
		}

		public void DecreaseEventPoints()
		{
			m_CurrencyModel.eventPoints -= 1;
			UpdateView();
		}

		public void OnSCChanged(float value)
		{
			// Soft currency takes the slider value unrounded, while hard currency and event points
			// are rounded to the nearest int.
			m_CurrencyModel.softCurrency = value;
			UpdateView();
		}

		public void OnHCChanged(float value)
		{
			m_CurrencyModel.hardCurrency = Mathf.RoundToInt(value);
			UpdateView();
		}

		public void OnEventPointsChanged(float value)
		{
			m_CurrencyModel.eventPoints = Mathf.RoundToInt(value);
			UpdateView();
		}

		public void OnStageChanged(float value)
		{
			m_DataContainer.progressionModel.stageProgression = Mathf.RoundToInt(value);
			m_StageChanged = true;
			UpdateView();
		}

		public void IncreaseStage()
		{
			m_ProgressionModel.stageProgression += 1;
			m_StageChanged = true;
			UpdateView();
		}

		public void DecreaseStage()
		{
			m_ProgressionModel.stageProgression -= 1;
			m_StageChanged = true;
			UpdateView();
		}

		public void OnFansChanged(float value)
		{
			// The cast truncates toward zero, e.g. 7.9 becomes 7.
			m_ProgressionModel.prestigePoints = (int)value;
			UpdateView();
		}

		public void IncreaseFans()
		{
			// 0 steps to 1; any other value is multiplied by 10, e.g. 0 -> 1 -> 10 -> 100.
			m_ProgressionModel.prestigePoints = (m_ProgressionModel.prestigePoints == 0) ? 1 : m_ProgressionModel.prestigePoints * 10;
			UpdateView();
		}

		public void DecreaseFans()
		{
			// Integer division, so 35 becomes 3 and 9 becomes 0.
			m_ProgressionModel.prestigePoints = Mathf.Max(0, m_ProgressionModel.prestigePoints / 10);
			UpdateView();
		}

		public void OnDungeonChanged(float value)
		{
			m_DailyDungeonModel.consecutiveDays = (int)value;
			UpdateView();
		}

		public void ResetDungeon()
		{
			// Moving both dates one day back makes the daily dungeon controller's same-day check
			// on the start button fail, so the start screen is offered again.
			m_DailyDungeonModel.lastDailyCompletedDate = DateTime.UtcNow.AddDays(-1);
			m_DailyDungeonModel.lastDailyStartedDate = DateTime.UtcNow.AddDays(-1);
			UpdateView();
		}
		
		public void ResetTournament()
		{
			// Moves the start one day earlier; unlike the other actions, this one does not refresh
			// the view.
			m_TournamentModel.tournamentStartTime = m_TournamentModel.tournamentStartTime.Subtract(TimeSpan.FromDays(1));
		}

		public void StartRandomBurnout()
		{
			// Only unlocked sidekicks (level above 0) that are not burned out are candidates; with
			// none, nothing happens.
			List<SidekickModel> availableSidekicks = m_SidekickModelList.FindAll(x => x.level > 0 && !x.isBurnedOut);
			if (availableSidekicks.Count > 0)
			{
				// Random.Range with int bounds excludes the maximum, so the index stays within the
				// list.
				availableSidekicks[UnityEngine.Random.Range(0, availableSidekicks.Count)].StartBurnout(TimeSpan.FromSeconds(m_TournamentData.burnoutDurationInSeconds));
			}
		}

		public void FinishBurnout()
		{
			// Every sidekick gets its burnout end set to now, whether it is burned out or not.
			m_SidekickModelList.ForEach(x => x.burnoutEndTime = DateTime.UtcNow);
		}

		private void StartNewRecording()
		{
			// Pressing again while already recording does not restart the recording.
			if (!m_GhostModel.recording)
			{
				m_GhostModel.StartRecording();
			}
			UpdateView();
		}

		private void PostCurrentRecording()
		{
			// An upload happens only while a recording is in progress.
			if (m_GhostModel.recording)
			{
				m_GhostModel.UploadGhost();
			}
			UpdateView();
		}
	}
}
