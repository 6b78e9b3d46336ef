/*
 * Stores numeric stats in persistent data, one key per stat type, read and written through the
 * indexer. Each write persists the value, asks the store achievement model to check its thresholds
 * and queues the stat's registered callback with the new value. Total playtime is advanced by
 * frame time on each model update, and Init replays current values to registered callbacks.
 */
using UnityEngine;
using Assets.Scripts.Online.Controllers;
using BelroLix.Houston.Services;
using Data;

namespace UI.Models
{
    public class StatTrackingModel
    {
        public delegate void StatChangedEvent(double statValue);

        string m_StatTrackerKey = "stat_tracker_key_";
        private DataContainer m_DataContainer;
		private BelroLix.Domain.PersistentData m_PersistentData;
		private Scripts.ViewUpdateEvents m_UpdateEvents;
        System.Collections.Generic.List<Data.StatTrackingData> m_StatTrackingData { get { return m_DataContainer.statTrackingData; } }
        /// <summary>
        /// Holds one entry per stat type in the stat data list, each seeded with null. A duplicated
        /// type makes the constructor's Add throw. A type missing from the list has no key, so the
        /// setter's lookup throws.
        /// </summary>
        public System.Collections.Generic.Dictionary<Data.StatTrackingData.EStatType, StatChangedEvent> callbackTable;

        public StatTrackingModel(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, Scripts.ViewUpdateEvents updateEvents)
        {
            m_DataContainer = dataContainer;
			m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;

            callbackTable = new System.Collections.Generic.Dictionary<StatTrackingData.EStatType, StatChangedEvent>();
            for (int i = 0; i < m_StatTrackingData.Count; i++)
            {
                callbackTable.Add(m_StatTrackingData[i].statType, null);
            }

			//bind to update function
			m_DataContainer.onModelUpdate += UpdateModel;
        }

        #region Updates
        private bool m_StartTimeSet;
        public void Init()
        {
            for (int i = 0; i < m_StatTrackingData.Count; i++)
            {
                StatTrackingData.EStatType type = m_StatTrackingData[i].statType;
                StatChangedEvent callback = callbackTable[type];

				if (callback != null)
				{
					m_UpdateEvents.AddEvent(() => { callback(this [type]); });
				}
            }

			// The telemetry start time is copied from total playtime only on the first Init of
			// this instance.
			if (!m_StartTimeSet)
			{
				m_DataContainer.telemetryModel.m_AbsoluteStartTime = this [StatTrackingData.EStatType.TotalPlaytime];
				m_StartTimeSet = true;
			}
        }

        void UpdateModel()
        {
            //update timer always
            this [StatTrackingData.EStatType.TotalPlaytime] += Time.deltaTime;
        }
        #endregion


        #region Public Interface
        /// <summary>
        /// Keys are the prefix plus the enum name, and unset stats read 0. An increment such as ++
        /// calls get and then set, so it also persists and notifies.
        /// </summary>
        public double this[StatTrackingData.EStatType type]
        {
			get
			{
				return m_PersistentData.GetValue(m_StatTrackerKey + (type).ToString(), 0.0);
			}
			set
			{
				m_PersistentData.SetValue(m_StatTrackerKey + (type).ToString(), value);

				StatChangedEvent callback = callbackTable[type];

                m_DataContainer.storeAchievementModel.UpdateStoreAchievement(type);

				if (callback != null)
				{
					m_UpdateEvents.AddEvent(() => { callback(value); });
				}
			}
        }
        #endregion
    }
}
