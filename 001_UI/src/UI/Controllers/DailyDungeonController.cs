/*
 * Connects the daily dungeon view to the data models. It wires the start, confirm, cancel and
 * claim buttons, and gives the view a callback it calls to read its state. It then opens the popup
 * on either the start screen or the claim screen. Two paths end in the same claim screen through
 * OnLeaveDungeon(true): a successful leave event from the dungeon model, and a start press on a
 * day whose battles are all finished. Models are read through the container on every access.
 */
using UnityEngine;
using System;
using UI.Views;
using UI.Models;
using Data;
using System.Linq;

namespace UI.Controllers 
{
	public class DailyDungeonController
	{
		private DataContainer m_DataContainer;
		private DailyDungeonView m_MainView;

		public DailyDungeonController(DataContainer dataContainer, DailyDungeonView view)
		{
			m_MainView = view;
			// m_DataContainer must be assigned before the listeners below, because
			// m_DailyDungeonModel reads through it.
			m_DataContainer = dataContainer;
			m_MainView.startDungeonButton.onClick.AddListener(OnDailyDungeonButtonClicked);
			// The view pulls its state by calling CheckState rather than having updates pushed to
			// it.
			m_MainView.stateCheck = CheckState;
			m_MainView.popup.confirmButton.onClick.AddListener(m_DailyDungeonModel.StartDungeon);
			m_MainView.popup.confirmButton.onClick.AddListener(m_MainView.popup.ClosePopup);
			m_MainView.popup.cancelButton.onClick.AddListener(m_MainView.popup.ClosePopup);
			m_MainView.popup.claimButton.onClick.AddListener(m_MainView.popup.ClosePopup);
			m_MainView.popup.claimButton.onClick.AddListener(m_DailyDungeonModel.GrantDailyReward);
			m_DailyDungeonModel.onLeaveDungeon += OnLeaveDungeon;
		}

		private DailyDungeonModel m_DailyDungeonModel
		{
			get { return m_DataContainer.dailyDungeonModel; }
		}

		private ProgressionModel m_ProgressionModel
		{
			get { return m_DataContainer.progressionModel; }
		}

		private GameplayModel m_GameplayModel
		{
			get { return m_DataContainer.gameplayModel; }
		}

		private DailyDungeonCommonData m_DailyDungeonCommonData
		{
			get { return m_DataContainer.dailyDungeonCommonData; }
		}

		private StatTrackingModel m_StatTrackingModel
		{
			get { return m_DataContainer.statTrackingModel; }
		}

		private void OnLeaveDungeon(bool succeed)
		{
			// A failed leave opens no popup.
			if(succeed)
			{
				// Example: 7 rewards and consecutiveDays 2 give daysLeft 7 - 2 - 1 = 4.
				int daysLeft = m_DailyDungeonCommonData.rewards.Count - m_DailyDungeonModel.consecutiveDays - 1;
				m_MainView.popup.ShowClaimScreen();
				m_MainView.popup.SetupPopup(m_DailyDungeonModel.currentDailyDungeonData, m_DailyDungeonCommonData.rewards, Mathf.Max(0, m_DailyDungeonModel.consecutiveDays), daysLeft);
				m_MainView.popup.OpenPopup();
			}
		}

		private DailyDungeonView.StateData CheckState()
		{
			// The checks run in priority order. Being below the required HighestGigReached stat,
			// or already being in a daily gameplay state, gives Disabled even when the dungeon is
			// complete or started.
			DailyDungeonView.StateData ret;

			//Check if the start milestone has been reached
			if (m_StatTrackingModel[StatTrackingData.EStatType.HighestGigReached] < m_DailyDungeonModel.currentDailyDungeonData.minStartingDifficultyLevel ||
				m_GameplayModel.currentState == EGameplayState.DailyBoss ||
				m_GameplayModel.currentState == EGameplayState.DailyProgression)
			{
				ret.dstate = DailyDungeonView.EState.Disabled;
			}
			else if (m_DailyDungeonModel.isComplete)
			{
				ret.dstate = DailyDungeonView.EState.Complete;
			}
			else if (m_DailyDungeonModel.dailyDungeonStarted)
			{
				ret.dstate = DailyDungeonView.EState.Active;
			}
			else
			{
				ret.dstate = DailyDungeonView.EState.Avalible;
			}
			
			// etime is filled in for every state, including Disabled.
			ret.etime = m_DailyDungeonModel.timeRemaining;

			

			return ret;
		}

		private void OnDailyDungeonButtonClicked()
		{
			// Started on today's UTC date with dailyBattleProgression equal to the enemy count
			// means every battle is done, so the claim screen is shown instead of the start
			// screen.
			if(	m_DailyDungeonModel.lastDailyStartedDate.Date == DateTime.UtcNow.Date &&
				m_DailyDungeonModel.dailyBattleProgression == m_DailyDungeonModel.currentDailyDungeonData.enemyDataList.Count)
			{
				OnLeaveDungeon(true);
			}
			else
			{
				TimeSpan remainingTime = m_DailyDungeonModel.timeRemaining;
				m_MainView.popup.ShowStartScreen();
				m_MainView.popup.SetupPopup(m_DailyDungeonModel.currentDailyDungeonData, m_DailyDungeonCommonData.rewards, m_DailyDungeonModel.consecutiveDays, remainingTime.Hours);
				m_MainView.popup.OpenPopup();
			}
		}

		
		
	}
}
