using System;
using BelroLix.Domain;
using Data;
using Scripts;
using UnityEngine;

namespace UI.Models
{
	/// <summary>
	/// The gold boost a watched ad grants: for the idle ability data's duration, all gold is
	/// multiplied by its multiplier (CurrencyModel applies it). The end time is saved, so the boost
	/// keeps running across restarts.
	/// </summary>
	public class IdleAbilityModel
	{
		private const string k_TimeBonusEndsKey = "time_bonus_ends";

		public delegate void OnButtonClicked();
		public OnButtonClicked onButtonClickedEvent;

		private DataContainer m_DataContainer;
		private PersistentData m_PersistentData;
		private ViewUpdateEvents m_UpdateEvents;

		public IdleAbilityModel(DataContainer dCont, PersistentData persistentData, ViewUpdateEvents updateEvents)
		{
			m_DataContainer = dCont;
			m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;
		}

		private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

		public IdleAbilityData idleAbilityData { get { return m_DataContainer.idleAbilityData; } }

		/// <summary>
		/// UTC end of the boost; MinValue when none was ever started.
		/// </summary>
		public DateTime timeBonusEnds
		{
			get { return m_PersistentData.GetValue(k_TimeBonusEndsKey, DateTime.MinValue); }
			private set { m_PersistentData.SetValue(k_TimeBonusEndsKey, value); }
		}

		public TimeSpan bonusDuration
		{
			get { return TimeSpan.FromSeconds(idleAbilityData.durationInSeconds); }
		}

		/// <summary>
		/// Zero once the boost has ended.
		/// </summary>
		public TimeSpan bonusTimeRemaining
		{
			get
			{
				TimeSpan remaining = timeBonusEnds - DateTime.UtcNow;
				return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
			}
		}

		/// <summary>
		/// The boost button was pressed; its controller then offers the ad (OfferBoost). The
		/// listeners are those of the click.
		/// </summary>
		public void SendButtonClickedEvent()
		{
			OnButtonClicked handler = onButtonClickedEvent;
			if (handler != null)
			{
				m_UpdateEvents.AddEvent(() => { handler(); });
			}
		}

		/// <summary>
		/// Offers the ad whose reward is StartBoost; false when none can be shown (no network or no
		/// ad loaded).
		/// </summary>
		public bool OfferBoost()
		{
			AdModel adModel = m_DataContainer.adModel;
			if (Application.internetReachability == NetworkReachability.NotReachable || !adModel.adLoaded)
			{
				return false;
			}
			adModel.OnStateGenerateAd(
				idleAbilityData.queryDialogText,
				idleAbilityData.queryDialogRewardText,
				idleAbilityData.queryDialogRewardIcon,
				idleAbilityData.claimDialogText,
				idleAbilityData.claimDialogRewardText,
				idleAbilityData.claimDialogRewardIcon,
				StartBoost,
				false,
				false,
				false,
				string.Empty);
			return true;
		}

		/// <summary>
		/// The ad's reward: a full boost from now, replacing any time left.
		/// </summary>
		public void StartBoost()
		{
			timeBonusEnds = DateTime.UtcNow + bonusDuration;
			m_StatTrackingModel[StatTrackingData.EStatType.IdleAbilitiesUsed] += 1;
		}
	}
}
