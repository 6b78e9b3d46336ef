/*
 * Manages one interstitial ad slot through the ad SDK. Init picks the ad unit id and requests an
 * ad at once, and ShowAd displays it. LoadAd requests the next ad either immediately or after a
 * sixty second wait.
 */
using System.Collections;
using UnityEngine;

namespace UI.Views
{
    public class InterstitialAdView : MonoBehaviour
    {
        private bool m_LoadingInProcess;

        public string adUnitIdIphone = "YOUR_IPHONE_AD_UNIT_ID";
        public string adUnitIdIpad = "YOUR_IPAD_AD_UNIT_ID";
        public string adUnitIdAndroidphone = "YOUR_ANDROID_PHONE_AD_UNIT_ID";
        public string adUnitIdAndroidTablet = "YOUR_ANDROID_TABLET_AD_UNIT_ID";
        private string m_AdUnitId = string.Empty;

        #region Public functions

        public void Init()
        {
            m_AdUnitId = adUnitIdAndroidphone;

            // Switches to the tablet id when the device type name contains "tablet", compared
            // ignoring case.
            if (SystemInfo.deviceType.ToString().IndexOf("tablet", System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                m_AdUnitId = adUnitIdAndroidTablet;
            }

            // preload ad
            LoadAd(false);
        }

        public void ShowAd()
        {
            MoPub.showInterstitialAd(m_AdUnitId);
        }

        public void LoadAd(bool delayed = true)
        {
            if (delayed)
            {
                // The flag keeps repeated delayed requests from stacking coroutines, so only one
                // wait runs at a time.
                if (!m_LoadingInProcess)
                {
                    m_LoadingInProcess = true;
                    StartCoroutine(DelayedLoad());
                }
            }
            else
            {
                MoPub.requestInterstitialAd(m_AdUnitId, string.Empty);
            }
        }

        #endregion

        private IEnumerator DelayedLoad()
        {
            yield return new WaitForSeconds(60);
            // Cleared before the request so that a later LoadAd call can schedule another delay.
            m_LoadingInProcess = false;
            MoPub.requestInterstitialAd(m_AdUnitId, string.Empty);
        }
    }
}
