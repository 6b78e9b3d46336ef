using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace UI.Views {
	/// <summary>
	/// Displays rewarded video ads.
	/// </summary>
	public class RewardedAdview : MonoBehaviour {

		/// <summary>
		/// Fake ad view.
		/// </summary>
		[SerializeField]
		private FakeAdView m_FakeAdView;

		/// <summary>
		/// The ad unit identifier for iPhone.
		/// </summary>
		public string adUnitIdIphone = "YOUR_IPHONE_AD_UNIT_ID";

		/// <summary>
		/// The ad unit identifier for iPad.
		/// </summary>
		public string adUnitIdIpad = "YOUR_IPAD_AD_UNIT_ID";

		/// <summary>
		/// The ad unit identifier for Android phones.
		/// </summary>
		public string adUnitIdAndroidphone = "YOUR_ANDROID_PHONE_AD_UNIT_ID";
		
		/// <summary>
		/// The ad unit identifier for Android tablets.
		/// </summary>
		public string adUnitIdAndroidTablet = "YOUR_ANDROID_TABLET_AD_UNIT_ID";

		/// <summary>
		/// The ad unit identifier this device uses.
		/// </summary>
		private string m_AdUnitId = string.Empty;

		/// <summary>
		/// The delay before an ad is loaded.
		/// </summary>
		[SerializeField]
		private float m_DelayedLoadingOfAd = 5.0f;

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init()
		{
			#if UNITY_IPHONE
			m_AdUnitId = adUnitIdIphone;
			if(UnityEngine.iOS.Device.generation.ToString().IndexOf("iPad") != -1)
			{
                m_AdUnitId = adUnitIdIpad;
			}
			#else
			m_AdUnitId = adUnitIdAndroidphone;
			if (SystemInfo.deviceType.ToString().IndexOf("tablet",System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				m_AdUnitId = adUnitIdAndroidTablet;
			}
			#endif

			TriggerANewLoad();
		}

		/// <summary>
		/// Triggers the a new load.
		/// </summary>
		public void TriggerANewLoad()
		{
			StartCoroutine("DelayedTriggeringOfLoadingAd");
		}

		IEnumerator DelayedTriggeringOfLoadingAd() {
			yield return new WaitForSeconds(m_DelayedLoadingOfAd);
			MoPub.requestRewardedVideo(m_AdUnitId);
		}

		/// <summary>
		/// Shows the rewarded ad.
		/// </summary>
		public void ShowRewardedAd()
		{
			MoPub.showRewardedVideo(m_AdUnitId);
		}
	}
}
