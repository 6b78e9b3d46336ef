/*
 * Records a tournament run as the seconds at which each new highest stage was reached. The
 * recording flag, start time, highest stage and an encoded ghost string are persisted.
 * StartRecording begins a run, OnNewStageReached appends times, and UpdateModel uploads once a day
 * has passed since the start. UploadGhost encodes the times and stops recording; when the times
 * match the stages, it queues onRecordingFinished with a leaderboard score. If recording is set
 * when the model is built, LoadGhost rebuilds the times from the saved string.
 */
using UnityEngine;
using System.Collections.Generic;
using BelroLix.Houston;
using BelroLix.Houston.DataModel;
using BelroLix.Houston.Services;
using System;
using Scripts;

namespace UI.Models
{
    public class TournamentGhostRecordingModel
    {
        const string k_RecordingTimeStartKey = "recording_time_start_key";
        const string k_HighestStageThisRunKey = "highest_stage_this_run_key";
        const string k_RecordingKey = "recording_key";
        const string k_SavedGhostStringKey = "saved_ghost_string_key";

		BelroLix.Domain.PersistentData m_PersistentData;
        DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;

        public delegate void GhostModelCallback(LeaderboardScore houstonLeaderboardScore);
        public Action onRecordingStarted;
        public GhostModelCallback onRecordingFinished = null;

        /// <summary>
        /// Held only in memory; after a restart the times come back only through LoadGhost.
        /// </summary>
        private List<int> m_Times = new List<int> ();

        public TournamentGhostRecordingModel(DataContainer dataContainer, ViewUpdateEvents updateEvents, BelroLix.Domain.PersistentData persistentData) 
        {
            m_DataContainer = dataContainer;
			m_UpdateEvents = updateEvents;

			m_PersistentData = persistentData;

            m_ProgressionModel.onStageChanged += OnNewStageReached;
			m_DataContainer.onModelUpdate += UpdateModel;

            // LoadGhost cancels the recording if the stored ghost string does not match the stored
            // highest stage.
            if (recording)
            {
                LoadGhost();
            }
        }

        TournamentModel m_TournamentModel
        {
            get { return m_DataContainer.tournamentModel; }
        }

        ProgressionModel m_ProgressionModel
        {
            get { return m_DataContainer.progressionModel; }
        }

        private System.DateTime m_RecordingTimeStart
        {
			get { return m_PersistentData.GetValue(k_RecordingTimeStartKey, DateTime.MinValue); }
			set { m_PersistentData.SetValue(k_RecordingTimeStartKey, value); }
        }

        private int m_HighestStageThisRun
        {
			get { return m_PersistentData.GetValue(k_HighestStageThisRunKey, 0); }
			set { m_PersistentData.SetValue(k_HighestStageThisRunKey, value); }
        }

        public bool recording
        {
			get { return m_PersistentData.GetValue(k_RecordingKey, false); }
			set { m_PersistentData.SetValue(k_RecordingKey, value); }
        }

        public string savedGhostString
        {
			get { return m_PersistentData.GetValue(k_SavedGhostStringKey, "NOSAVEDATA"); }
			private set { m_PersistentData.SetValue (k_SavedGhostStringKey, value); }
        }

        void Init() { }

        void UpdateModel()
        {
            // && binds tighter than ||, so this reads as (recording and a day elapsed) or Return
            // pressed. The Return case still does nothing when not recording, because UploadGhost
            // returns early.
            if (recording && (DateTime.UtcNow - m_RecordingTimeStart).TotalDays >= 1 || Input.GetKeyDown(KeyCode.Return))
            {
                UploadGhost();
            }
        }

        public void UploadGhost()
        {
            if (!recording)
            {
                return;
            }
            SaveGhost();

            recording = false;

            // A score is sent only when there is one time for each stage after the first. For
            // example, highest stage 4 with 3 times gives a score Value of 3 + 1 = 4, and Extra
            // holds the encoded ghost.
            if (m_HighestStageThisRun > 1 && m_Times.Count == m_HighestStageThisRun - 1)
            {
                LeaderboardScore score = GenerateHoustonLeaderboardScore();

				if (onRecordingFinished != null)
				{
					m_UpdateEvents.AddEvent(() => { onRecordingFinished(score); });
				}
            }
        }

        LeaderboardScore GenerateHoustonLeaderboardScore()
        {
            LeaderboardScore score = new LeaderboardScore();
            score.Value = m_Times.Count + 1;
            score.Extra = savedGhostString;
            return score;
        }

        public void StartRecording()
        {
            // Calling this while already recording changes nothing, so the running start time and
            // the collected times are kept.
            if (!recording)
            {
                m_Times.Clear();
                m_RecordingTimeStart = DateTime.UtcNow;
                m_HighestStageThisRun = 0;
                recording = true;

				if (onRecordingStarted != null)
				{
					m_UpdateEvents.AddEvent(() => { onRecordingStarted(); });
				}
            }
        }

        public void SaveGhost()
        {
            if (!recording)
            {
                return;
            }
            // Times 12 and 40 encode as "TestGhostData:2:12:40": the second field is the count,
            // followed by each time.
            string ghostString = string.Format("TestGhostData:{0}", m_Times.Count);

            for (int i = 0; i < m_Times.Count; i++)
            {
                ghostString += string.Format(":{0}", m_Times[i]);
            }

            savedGhostString = ghostString;
        }

        void LoadGhost()
        {
            m_Times.Clear();

            string[] split = savedGhostString.Split(':');

            // The default string means nothing was saved, so recording is cancelled.
            if (split[0] == "NOSAVEDATA")
            {
                recording = false;
                m_HighestStageThisRun = 0;
                return;
            }

            int ghostLength = int.Parse(split[1]);

            // A highest stage of 5 needs exactly 4 saved times, and any mismatch cancels the
            // recording. Malformed number fields make int.Parse throw.
            if (ghostLength + 1 != m_HighestStageThisRun)
            {
                recording = false;
                m_HighestStageThisRun = 0;
                return;
            }

            int charPlace = 2;

            for (int i = 0; i < ghostLength; i++)
            {
                m_Times.Add(int.Parse(split[charPlace]));
                charPlace++;
            }
        }

        void OnNewStageReached(int stageReached)
        {
            // Only a stage above the best so far adds a time; going back to or repeating a stage
            // adds nothing. Times are whole seconds since the start, truncated by the int cast.
            if (recording && stageReached > m_HighestStageThisRun)
            {
                m_HighestStageThisRun = stageReached;
                m_Times.Add((int)DateTime.UtcNow.Subtract(m_RecordingTimeStart).TotalSeconds);
            }
        }
    }   
}
