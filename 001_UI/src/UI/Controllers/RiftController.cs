/*
 * Connects the rift view to RiftModel and AdModel. The model's spawn and hide events show and hide
 * the rift. A tap on an active satyr either grants a reward at once or builds an ad offer whose
 * text and icon depend on the reward type, and that offer grants the reward through the callback
 * handed to AdModel. TestForExitComplete runs on every DataContainer model update and clears the
 * satyr's active flag once the animator reaches its exit-complete state.
 */
using System;
using Data;
using UI.Models;
using UI.Views;
using UnityEngine;

namespace UI.Controllers
{
    public class RiftController
    {
        RiftView m_RiftView;
        DataContainer m_DataContainer;

        float m_Timer;

        RiftModel m_Model { get { return m_DataContainer.riftModel; } }
        AdModel m_AdModel { get { return m_DataContainer.adModel; } }

        public RiftController(DataContainer dataContainer, RiftView riftView)
        {
            m_DataContainer = dataContainer;

            m_RiftView = riftView;
            m_RiftView.Init(OnRiftClicked);
            m_Model.onSpawnRiftRequestEvent += SpawnRift;
            m_Model.onHideRiftEvent += CloseRift;

            // Polls the animator on every model update to detect the end of the exit animation.
            m_DataContainer.onModelUpdate += TestForExitComplete;
        }

        public void StartSession()
        {
            m_Model.StartSession();
        }

        public void ShowView()
        {
            m_RiftView.gameObject.SetActive(true);
        }

        void SpawnRift()
        {
            m_RiftView.StopDizzy();
            m_RiftView.ShowRift();
        }

        public void HideView()
        {
            m_RiftView.gameObject.SetActive(false);
        }

        public void CloseRift()
        {
            // A tapped rift is left to the sequence started in OnRiftClicked; only an untapped
            // rift is hidden here.
            if (!m_Model.satyrClicked)
            {
                m_RiftView.HideRift();
            }
        }

        public void TestForExitComplete()
        {
            // Compares the current state hash on layer 0 with the hash of Exit_Complete. Once they
            // match, the satyr is marked inactive and OnExit and OnTap are reset, so an unconsumed
            // trigger does not carry into the next appearance.
            if (m_RiftView.riftAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Exit_Complete"))
            {
                m_Model.isSatyrActive = false;
                m_RiftView.riftAnimator.ResetTrigger("OnExit");
                m_RiftView.riftAnimator.ResetTrigger("OnTap");
            }
        }

        public void OnRiftClicked()
        {
            // Ignores taps while no satyr is active; because a tap clears isSatyrActive below, a
            // second tap on the same rift does nothing.
            if (m_Model.isSatyrActive == false)
            {
                return;
            }

            m_Model.satyrClicked = true;
            m_Model.isSatyrActive = false;
            m_RiftView.StartDizzy();

            m_RiftView.RiftClicked();

            /* AD MODEL STUFF </> WHOA!*/
            //Decide which type of Ad to spawn

            if (!m_Model.GenerateRewardOrAd())      //Failure
            {
                // When GenerateRewardOrAd returns false, the reward is granted at once with no ad.
                m_Model.ActivateReward();

            }
            else
            {
                // Texts and icons start null, with the label shown and an empty tooltip; any
                // reward type other than the three ad types below reaches AdModel with these
                // defaults.
                m_Model.adActive = true;
                string queryText = m_Model.m_RiftData.queryDialogText;
                string queryRewardText = null;
                Sprite queryRewardIcon = null;
                string claimText = m_Model.m_RiftData.claimDialogText;
                string claimRewardText = null;
                Sprite claimRewardIcon = null;
                bool hideLabel = false;
                string infoToolTip = String.Empty;

                if (m_Model.currentRewardType == Models.RiftModel.ERiftRewardType.HardCurrency_Ad)
                {
                    // The offered amount is stored on the model. Hard currency is shown as a plain
                    // number, while soft currency is formatted through NumberStringGenerator.
                    m_Model.m_HardCurrencyAdRewardOffered = m_Model.hardCurrencyReward;
                    m_DataContainer.telemetryModel.adOffer = m_Model.m_HardCurrencyAdRewardOffered.ToString() + " HC";
                    queryRewardText = m_Model.m_HardCurrencyAdRewardOffered.ToString();
                    claimRewardText = queryRewardText;
                    queryRewardIcon = m_Model.m_RiftData.hcIcon;
                    claimRewardIcon = queryRewardIcon;
                }
                else if (m_Model.currentRewardType == Models.RiftModel.ERiftRewardType.SoftCurrency_Ad)
                {
                    m_Model.m_SoftCurrencyAdRewardOffered = m_Model.softCurrencyReward;
                    m_DataContainer.telemetryModel.adOffer = NumberStringGenerator.GetString(m_Model.m_SoftCurrencyAdRewardOffered) + " SC";
                    queryRewardText = NumberStringGenerator.GetString(m_Model.m_SoftCurrencyAdRewardOffered);
                    claimRewardText = queryRewardText;
                    queryRewardIcon = m_Model.m_RiftData.scIcon;
                    claimRewardIcon = queryRewardIcon;
                }
                else if (m_Model.currentRewardType == Models.RiftModel.ERiftRewardType.Consumable_Ad)
                {
                    m_DataContainer.telemetryModel.adOffer = m_Model.m_RiftData.queryRareConsummableRewardText;
                    queryRewardText = m_Model.consumableAdRewardCached.m_ConsumableName;
                    claimRewardText = m_Model.consumableAdRewardCached.m_ConsumableName;
                    queryRewardIcon = m_Model.consumableAdRewardCached.m_ConsumableIcon;
                    claimRewardIcon = m_Model.consumableAdRewardCached.m_ConsumableIcon; ;
                    // Consumables show their own name and icon, hide the label, and carry a
                    // tooltip built from the consumable's formatted info string.
                    hideLabel = true;
                    infoToolTip = string.Format(m_Model.consumableAdRewardCached.GetFormatedAndLocalizedInfostring(false), new object[] { });
                }

                // The reward is not granted here; ActivateReward runs only when AdModel invokes
                // this callback.
                m_AdModel.OnStateGenerateAd(queryText, queryRewardText, queryRewardIcon, claimText, claimRewardText, claimRewardIcon, () => { m_Model.ActivateReward(); }, true, false, hideLabel, infoToolTip);
            }
        }
    }
}
