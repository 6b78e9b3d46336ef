using Data;
using Scripts;
using UnityEngine;

namespace UI.Models
{
	/// <summary>
	/// One rewarded ad offer at a time: the query dialogue, the video once the player says yes,
	/// then the claim dialogue whose confirmation grants the reward the offer was made with.
	/// </summary>
	public class AdModel
	{
		public delegate void AdEvent(string queryDialogText, string queryDialogRewardText, Sprite queryDialogRewardIcon, string claimDialogText, string claimRewardText, Sprite claimDialogRewardIcon, bool isIdleGoldDoubler, bool hasSubString, string subString);
		public delegate void AdStateEvent();
		public delegate void AdAvailabilityEvent(bool adLoaded);
		public delegate void OnReward();

		/// <summary>
		/// Opens the query dialogue of a new offer.
		/// </summary>
		public AdEvent adEvent;
		/// <summary>
		/// Plays the rewarded video.
		/// </summary>
		public AdStateEvent adPresenter;
		/// <summary>
		/// Opens the claim dialogue after the video.
		/// </summary>
		public AdStateEvent claimEvent;
		public AdStateEvent adDeclined;
		public AdStateEvent claimConfirmed;
		public AdAvailabilityEvent adAvailabilityEvent;

		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;
		private OnReward m_Reward;

		public AdModel(DataContainer dCont, ViewUpdateEvents updateEvents)
		{
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
		}

		/// <summary>
		/// A rewarded video is loaded and ready to show; the video controller keeps it current.
		/// </summary>
		public bool adLoaded { get; set; }

		/// <summary>
		/// The current offer comes from the rift's satyr.
		/// </summary>
		public bool adIsSatyr { get; private set; }

		/// <summary>
		/// Tells listeners whether an ad can be offered now.
		/// </summary>
		public void OnAdLoaded()
		{
			bool loaded = adLoaded;
			if (adAvailabilityEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { adAvailabilityEvent(loaded); });
			}
		}

		/// <summary>
		/// Starts an offer; reward runs when the player claims it after watching.
		/// </summary>
		public void OnStateGenerateAd(string queryDialogText, string queryDialogRewardText, Sprite queryDialogRewardIcon, string claimDialogText, string claimRewardText, Sprite claimDialogRewardIcon, OnReward reward, bool isSatyr, bool isIdleGoldDoubler, bool hasSubString, string subString)
		{
			m_Reward = reward;
			adIsSatyr = isSatyr;

			if (adEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { adEvent(queryDialogText, queryDialogRewardText, queryDialogRewardIcon, claimDialogText, claimRewardText, claimDialogRewardIcon, isIdleGoldDoubler, hasSubString, subString); });
			}
		}

		/// <summary>
		/// Yes plays the video; no drops the offer without its reward.
		/// </summary>
		public void OnStateAdViewingAccepted(bool accepted)
		{
			if (accepted)
			{
				if (adPresenter != null)
				{
					m_UpdateEvents.AddEvent(() => { adPresenter(); });
				}
				return;
			}

			EndOffer();
			if (adDeclined != null)
			{
				m_UpdateEvents.AddEvent(() => { adDeclined(); });
			}
		}

		/// <summary>
		/// A video watched to its end leads to the claim; one cut short counts as declined.
		/// </summary>
		public void OnStateRewardedVideoShowingComplete(bool completed)
		{
			if (!completed)
			{
				OnStateAdViewingAccepted(false);
				return;
			}

			m_DataContainer.statTrackingModel[StatTrackingData.EStatType.VideosWatched] += 1;
			if (claimEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { claimEvent(); });
			}
		}

		public void OnStateClaimConfirmed()
		{
			OnReward reward = m_Reward;
			EndOffer();
			if (reward != null)
			{
				reward();
			}

			if (claimConfirmed != null)
			{
				m_UpdateEvents.AddEvent(() => { claimConfirmed(); });
			}
		}

		/// <summary>
		/// A finished satyr offer lets the rift count down to its next visit again.
		/// </summary>
		private void EndOffer()
		{
			m_Reward = null;
			if (adIsSatyr)
			{
				m_DataContainer.riftModel.adActive = false;
			}
		}
	}
}
