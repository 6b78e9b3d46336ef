using Data;
using Scripts;
using UnityEngine;

namespace UI.Models
{
	/// <summary>
	/// The fans in front of the stage: one more crowd member shows for each of the crowd data's
	/// fan thresholds the player's fans reach, tinted with the colour of the current venue.
	/// </summary>
	public class CrowdModel
	{
		public delegate void OnCrowdSizeChanged(int crowdSize);
		public delegate void OnCrowdColorChanged(Color color);
		public OnCrowdSizeChanged onCrowdSizeChanged;
		public OnCrowdColorChanged onCrowdColorChanged;

		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;

		public CrowdModel(DataContainer dCont, ViewUpdateEvents updateEvents)
		{
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
		}

		private CrowdData m_CrowdData { get { return m_DataContainer.crowdData; } }

		public void Init()
		{
			SetCrowdSize();
		}

		/// <summary>
		/// Counts the thresholds reached, so thresholds {0, 10, 100} show 2 members for 50 fans.
		/// </summary>
		public void SetCrowdSize()
		{
			int fans = m_DataContainer.progressionModel.prestigePoints;
			int crowdSize = 0;
			for (int i = 0; i < m_CrowdData.crowdSizeThresholds.Count; ++i)
			{
				if (m_CrowdData.crowdSizeThresholds[i] <= fans)
				{
					++crowdSize;
				}
			}

			if (onCrowdSizeChanged != null)
			{
				m_UpdateEvents.AddEvent(() => { onCrowdSizeChanged(crowdSize); });
			}
		}

		public void SetCrowdColor(Color color)
		{
			if (onCrowdColorChanged != null)
			{
				m_UpdateEvents.AddEvent(() => { onCrowdColorChanged(color); });
			}
		}
	}
}
