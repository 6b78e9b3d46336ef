using System;
using BelroLix.Domain;
using Data;
using HfxLocalization.UI;
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// One in-game achievement: a tracked stat with a threshold per level. Reaching the
	/// threshold lets the player claim the level's hard currency reward, which moves it to the
	/// next level; the claimed level is saved.
	/// </summary>
	public class AchievementModel
	{
		public delegate void OnRewardClaimed(int index);
		public OnRewardClaimed onRewardClaimed;

		private const string k_LevelKey = "level";

		private int m_Index;
		private DataContainer m_DataContainer;
		private PersistentData m_PersistentData;
		private ViewUpdateEvents m_UpdateEvents;

		public AchievementModel(int index, DataContainer dCont, PersistentData persistentData, ViewUpdateEvents updateEvents)
		{
			m_Index = index;
			m_DataContainer = dCont;
			m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;
		}

		public int index { get { return m_Index; } }
		public AchievementData achievementData { get { return m_DataContainer.achievmentData[m_Index]; } }

		/// <summary>
		/// Levels claimed so far; equal to numLevels once the achievement is complete.
		/// </summary>
		public int level
		{
			get { return m_PersistentData.GetValue(k_LevelKey, 0); }
			private set { m_PersistentData.SetValue(k_LevelKey, value); }
		}

		public int numLevels { get { return achievementData.thresholds.Count; } }

		private int m_ShownLevel { get { return Math.Min(level, numLevels - 1); } }

		public double progress { get { return m_DataContainer.statTrackingModel[achievementData.statType]; } }

		/// <summary>
		/// The next level's threshold; a complete achievement keeps showing its last one.
		/// </summary>
		public double threshold { get { return achievementData.thresholds[m_ShownLevel]; } }

		public int rewardAmount { get { return achievementData.rewards[m_ShownLevel]; } }

		public bool thresholdMet { get { return level < numLevels && progress >= threshold; } }

		/// <summary>
		/// The data's text with {0} filled by the threshold, e.g. "Tap {0} times".
		/// </summary>
		public string description
		{
			get { return string.Format(TextLocalizationHelper.ExpandLocPlaceholders(achievementData.description), NumberStringGenerator.GetString(threshold)); }
		}

		/// <summary>
		/// Pays the reward and moves to the next level; false, and nothing paid, while the
		/// threshold is not met.
		/// </summary>
		public bool ClaimReward()
		{
			if (!thresholdMet)
			{
				return false;
			}

			int reward = rewardAmount;
			level += 1;
			m_DataContainer.currencyModel.AddHardCurrency(reward);

			if (onRewardClaimed != null)
			{
				m_UpdateEvents.AddEvent(() => { onRewardClaimed(m_Index); });
			}
			return true;
		}
	}
}
