using BelroLix.Domain;
using Data;
using Scripts;
using UnityEngine;

namespace UI.Models
{
	/// <summary>
	/// Interstitial ads between menu changes: one shows when a menu button is pressed, an ad is
	/// loaded and the ad interval has passed since the last one. A player who has made a premium
	/// purchase never sees one again, which is saved.
	/// </summary>
	public class InterstitialAdModel
	{
		private const string k_PremiumPurchaseMadeKey = "premium_purchase_made";

		public delegate void OnAdShown();
		public delegate void AdShowEvent(OnAdShown onAdShown);
		/// <summary>
		/// Shows the ad; the controller runs onAdShown once it is closed.
		/// </summary>
		public AdShowEvent adShowEvent;

		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;
		private PersistentData m_PersistentData;

		/// <summary>
		/// Game time since the last interstitial (or since the game started).
		/// </summary>
		private float m_TimeSinceLastAd;

		public InterstitialAdModel(DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData)
		{
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
			m_PersistentData = persistentData;

			m_DataContainer.onModelUpdate += PerFrameUpdate;
		}

		private AdIntData m_AdIntData { get { return m_DataContainer.adIntData; } }

		public bool adLoaded { get; set; }

		public bool premiumPurchaseMade
		{
			get { return m_PersistentData.GetValue(k_PremiumPurchaseMadeKey, false); }
			set { m_PersistentData.SetValue(k_PremiumPurchaseMadeKey, value); }
		}

		private void PerFrameUpdate()
		{
			m_TimeSinceLastAd += Time.deltaTime;
		}

		/// <summary>
		/// Shows an ad when one is due, and otherwise runs onAdShown at once.
		/// </summary>
		public void DisplayAd(OnAdShown onAdShown)
		{
			if (adLoaded && !premiumPurchaseMade && m_TimeSinceLastAd >= m_AdIntData.secondsBetweenAds && adShowEvent != null)
			{
				m_TimeSinceLastAd = 0f;
				adLoaded = false;
				adShowEvent(onAdShown);
			}
			else
			{
				onAdShown();
			}
		}
	}
}
