/*
 * Bridges the ad model and the rewarded-video SDK's static events. The model's adPresenter asks
 * the view to show an ad, while the SDK events set adLoaded, grant the reward and trigger the next
 * load. Two flags keep repeated end-of-ad events harmless: m_AdShown lets a shown ad pay out once,
 * and adLoaded lets a loaded ad request only one reload.
 */
using UI.Models;
using UI.Views;
using UnityEngine;

namespace UI.Controllers
{
    public class RewardedAdViewController
    {
        private RewardedAdview m_RewardedAdView;
        private DataContainer m_DataContainer;

        /// <summary>
        /// Set by the shown event and cleared by AwardReward, so a reward needs an ad that was
        /// actually shown.
        /// </summary>
        bool m_AdShown = false;

        public RewardedAdViewController(DataContainer dataContainer, RewardedAdview rewardedAdView)
        {
            m_DataContainer = dataContainer;
            m_RewardedAdView = rewardedAdView;

            m_Model.adPresenter += ShowAd;

            MoPubManager.onRewardedVideoLoadedEvent += onRewardedVideoLoaded;
            MoPubManager.onRewardedVideoFailedEvent += onRewardedVideoFailed;
            MoPubManager.onRewardedVideoExpiredEvent += onRewardedVideoExpired;
            MoPubManager.onRewardedVideoShownEvent += onRewardedVideoShown;
            MoPubManager.onRewardedVideoFailedToPlayEvent += onRewardedVideoFailedToPlay;
            MoPubManager.onRewardedVideoReceivedRewardEvent += onRewardedVideoReceivedReward;
            MoPubManager.onRewardedVideoClosedEvent += onRewardedVideoClosedEvent;
            MoPubManager.onRewardedVideoLeavingApplicationEvent += onRewardedVideoLeavingApplication;
            m_RewardedAdView.Init();
        }

        private AdModel m_Model { get { return m_DataContainer.adModel; } }

        private void ShowAd()
        {
            m_RewardedAdView.ShowRewardedAd();
        }

        private void OnModelDialogConfirmation()
        {
        }

        void onRewardedVideoLoaded(string adUnit)
        {
            m_Model.adLoaded = true;
            m_Model.OnAdLoaded();
        }

        void onRewardedVideoFailed(string adUnit)
        {
            RewardedVideoComplete();
        }

        void onRewardedVideoExpired(string adUnit)
        {
            RewardedVideoComplete();
        }

        void onRewardedVideoShown(string adUnit)
        {
            m_AdShown = true;
        }

        void onRewardedVideoFailedToPlay(string error)
        {
            RewardedVideoComplete();
        }

        void onRewardedVideoReceivedReward(MoPubManager.RewardedVideoData rewardedData)
        {
            // Both the reward event and the close event award. If both fire, the first clears
            // m_AdShown and the second finds it false, so the reward is granted once.
            AwardReward();
            RewardedVideoComplete();
        }

        void onRewardedVideoClosedEvent(string adUnitId)
        {
            AwardReward();
            RewardedVideoComplete();
        }

        void onRewardedVideoLeavingApplication(string adUnitId)
        {
            RewardedVideoComplete();
        }

        void RewardedVideoComplete()
        {
            // Failure, expiry, reward, close and leaving all land here. Because adLoaded is
            // cleared before the reload, a second end event for the same ad triggers no extra
            // load.
            if (m_Model.adLoaded)
            {
                m_Model.adLoaded = false;
                m_RewardedAdView.TriggerANewLoad();
            }
        }

        void AwardReward()
        {
            if (m_AdShown)
            {
                m_AdShown = false;

                m_Model.OnStateRewardedVideoShowingComplete(true);
            }
        }
    }
}
