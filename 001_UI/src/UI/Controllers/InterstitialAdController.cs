/*
 * Bridges the interstitial ad model's display requests to the view and MoPubManager's interstitial
 * events. A request either shows a freshly loaded ad and holds the caller's callback until the ad
 * is dismissed or clicked, or runs the callback at once when no unshown ad has loaded. Dismissal,
 * click, failure and expiry all ask the view to load the next ad.
 */
using UnityEngine;

using UI.Models;
using UI.Views;

namespace UI.Controllers
{
	public class InterstitialAdController
	{
		InterstitialAdView m_View;
		DataContainer m_DataContainer;
		/// <summary>
		/// Starts true, so requests made before the first load event skip the ad; only
		/// OnInterstitialLoaded sets it false.
		/// </summary>
		bool m_AdAlreadyShown = true;
		InterstitialAdModel.OnAdShown m_OnAdShown;

		public InterstitialAdController(DataContainer dataContainer, InterstitialAdView adView)
		{
			m_DataContainer = dataContainer;
			m_View = adView;

			m_View.Init();

			m_InterstitialAdModel.adShowEvent += OnDisplayAd;

			MoPubManager.onInterstitialLoadedEvent += OnInterstitialLoaded;
			MoPubManager.onInterstitialFailedEvent += OnInterstitialFailed;
			MoPubManager.onInterstitialDismissedEvent += OnInterstitialDismissed;
			MoPubManager.onInterstitialExpiredEvent += OnInterstitialExpired;
			MoPubManager.onInterstitialShownEvent += OnInterstitialShown;
			MoPubManager.onInterstitialClickedEvent += OnInterstitialClicked;
		}

		void OnDisplayAd(InterstitialAdModel.OnAdShown onAdShown)
		{
			// Counted on each request, including ones that show no ad.
			m_DataContainer.telemetryModel.InterstitialAdvertisement();
			m_OnAdShown = onAdShown;
			if (!m_AdAlreadyShown)
			{
				m_AdAlreadyShown = true;
				m_View.ShowAd();
			}
			else
			{
				if (null != m_OnAdShown)
				{
					m_OnAdShown();
				}
			}
		}

		void OnInterstitialLoaded()
		{
			m_AdAlreadyShown = false;
			m_InterstitialAdModel.adLoaded = true;
		}

		void OnInterstitialFailed()
		{
			m_View.LoadAd(true);
		}

		void OnInterstitialDismissed()
		{
			if (null != m_OnAdShown)
			{
				m_OnAdShown();
				m_OnAdShown = null;
			}

			m_View.LoadAd(true);
		}

		void OnInterstitialExpired()
		{
			m_InterstitialAdModel.adLoaded = false;
			m_View.LoadAd(true);
		}

		void OnInterstitialShown()
		{
		}

		void OnInterstitialClicked()
		{
			if (null != m_OnAdShown)
			{
				m_OnAdShown();
				m_OnAdShown = null;
			}

			m_View.LoadAd(true);
		}

		InterstitialAdModel m_InterstitialAdModel { get { return m_DataContainer.interstitialAdModel; } }
	}
}
