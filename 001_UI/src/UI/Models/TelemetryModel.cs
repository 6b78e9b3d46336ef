using System;
using System.Collections.Generic;
using BelroLix.Domain;
using Data;
using UnityEngine;

namespace UI.Models
{
	/// <summary>
	/// Records the events its callers report (sessions, ads, purchases, unlocks, hard currency
	/// spent), each stamped with the time and the page the player came from, in recordedEvents.
	/// Nothing is sent anywhere; store visits, unlocked characters and the best stage are saved.
	/// </summary>
	public class TelemetryModel
	{
		private const string k_StoreVisitsKey = "store_visits";
		private const string k_CharactersPreviouslyUnlockedKey = "characters_previously_unlocked";
		private const string k_MaxMapKey = "max_map";
		private const string k_SessionCountKey = "session_count";

		private PersistentData m_PersistentData;
		private DataContainer m_DataContainer;
		private bool m_SessionOpen;
		private DateTime m_SessionStart;
		private string m_Connection;

		public string adOffer = string.Empty;
		public string adResult = string.Empty;
		public string previousPage = string.Empty;
		/// <summary>
		/// Total playtime when the game started, so a session can report the time played since.
		/// </summary>
		public double m_AbsoluteStartTime;
		/// <summary>
		/// Uses in the current session, by index in the consumable and skill data lists.
		/// </summary>
		public int[] consumablesUsedOnBoss;
		public int[] skillsUsedOnBoss;
		public List<string> recordedEvents = new List<string>();

		public TelemetryModel(PersistentData persistentData, DataContainer dCont)
		{
			m_PersistentData = persistentData;
			m_DataContainer = dCont;
			consumablesUsedOnBoss = new int[dCont.consumableData.Count];
			skillsUsedOnBoss = new int[dCont.skillDataList.Count];
		}

		public int storeVisits
		{
			get { return m_PersistentData.GetValue(k_StoreVisitsKey, 0); }
			set { m_PersistentData.SetValue(k_StoreVisitsKey, value); }
		}

		/// <summary>
		/// Names wrapped in dashes, e.g. "-Sid--Nancy-", so a sidekick's first unlock is reported
		/// once per player.
		/// </summary>
		public string charactersPreviouslyUnlocked
		{
			get { return m_PersistentData.GetValue(k_CharactersPreviouslyUnlockedKey, string.Empty); }
			set { m_PersistentData.SetValue(k_CharactersPreviouslyUnlockedKey, value); }
		}

		/// <summary>
		/// The highest stage ever reached; a rewind does not lower it.
		/// </summary>
		public int maxMap
		{
			get { return m_PersistentData.GetValue(k_MaxMapKey, 0); }
			private set { m_PersistentData.SetValue(k_MaxMapKey, value); }
		}

		public int sessionCount
		{
			get { return m_PersistentData.GetValue(k_SessionCountKey, 0); }
			private set { m_PersistentData.SetValue(k_SessionCountKey, value); }
		}

		public void Init()
		{
			OnStageChanged(m_DataContainer.progressionModel.stageProgression);
			m_DataContainer.progressionModel.onStageChanged += OnStageChanged;
		}

		private void OnStageChanged(int stage)
		{
			maxMap = Math.Max(maxMap, stage);
		}

		private void Record(string eventName, string details)
		{
			recordedEvents.Add(string.Format("{0:u} {1} [{2}] {3}", DateTime.UtcNow, eventName, previousPage, details));
		}

		/// <summary>
		/// A resume opens a new session; a second start while one is open is ignored.
		/// </summary>
		public void StartSession()
		{
			if (m_SessionOpen)
			{
				return;
			}
			m_SessionOpen = true;
			m_SessionStart = DateTime.UtcNow;
			sessionCount += 1;
			Array.Clear(consumablesUsedOnBoss, 0, consumablesUsedOnBoss.Length);
			Array.Clear(skillsUsedOnBoss, 0, skillsUsedOnBoss.Length);
			Record("StartSession", "session " + sessionCount);
		}

		/// <summary>
		/// Pause and quit both end the session; only the first end is recorded.
		/// </summary>
		public void EndSession()
		{
			if (!m_SessionOpen)
			{
				return;
			}
			m_SessionOpen = false;
			double playtime = m_DataContainer.statTrackingModel[StatTrackingData.EStatType.TotalPlaytime] - m_AbsoluteStartTime;
			Record("EndSession", string.Format("session {0}, {1:F0}s, played {2:F0}s since launch, consumables {3}, skills {4}, store visits {5}, best stage {6}",
				sessionCount, (DateTime.UtcNow - m_SessionStart).TotalSeconds, playtime, string.Join("/", consumablesUsedOnBoss), string.Join("/", skillsUsedOnBoss), storeVisits, maxMap));
		}

		/// <summary>
		/// Recorded only when the reachability differs from the last one recorded.
		/// </summary>
		public void UpdateConnectionTelemetry()
		{
			string connection = Application.internetReachability.ToString();
			if (connection != m_Connection)
			{
				m_Connection = connection;
				Record("Connection", connection);
			}
		}

		public void Legal()
		{
			Record("Legal", string.Empty);
		}

		public void CustomerSupport()
		{
			Record("CustomerSupport", string.Empty);
		}

		public void ElectiveAdvertisement()
		{
			Record("ElectiveAdvertisement", "offer " + adOffer + ", answer " + adResult);
		}

		public void InterstitialAdvertisement()
		{
			Record("InterstitialAdvertisement", string.Empty);
		}

		public void Encore()
		{
			Record("Encore", "stage " + m_DataContainer.progressionModel.stageProgression + ", fans " + m_DataContainer.progressionModel.prestigePoints);
		}

		public void ContentUnlocked(string contentType, string contentName)
		{
			Record("ContentUnlocked", contentType + " " + contentName);
		}

		public void HCSpent(string category, string itemName, int amount)
		{
			Record("HCSpent", category + " " + itemName + " " + amount);
		}

		public void PurchasePrimary(string price, string localCurrency, string productId, string transactionId, string title)
		{
			Record("PurchasePrimary", string.Format("{0} {1} {2} {3} {4}", productId, title, price, localCurrency, transactionId));
		}

		public void DailyStart(int timesStarted)
		{
			Record("DailyStart", "start " + timesStarted);
		}

		public void DailyCompleted()
		{
			Record("DailyCompleted", string.Empty);
		}

		public void TournamentStart()
		{
			Record("TournamentStart", string.Empty);
		}

		public void TournamentClaimed()
		{
			Record("TournamentClaimed", string.Empty);
		}

		public void TournamentLeaderboard()
		{
			Record("TournamentLeaderboard", string.Empty);
		}
	}
}
