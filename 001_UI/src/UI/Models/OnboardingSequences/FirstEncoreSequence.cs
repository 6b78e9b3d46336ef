/*
 * Walks the player through a first encore and then the first stage upgrade, as a small state
 * machine advanced on each poll. It starts once stage progression reaches the prestige onboarding
 * level, highlighting the encore button and listening for the rewind event. After the encore it
 * hides the pointer and shows the encore popup. After that popup's button is clicked, it
 * highlights the stage upgrade and listens for the target perk unlocking. The sequence ends as
 * completed when the perk is bought, whether before or after the popup.
 */
using Gameplay.Models;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Models.OnboardingSequences
{
    public class FirstEncoreSequence : OnboardingSequence
    {
        /// <summary>
        /// First perk of the first perk tier, found once in the constructor by matching its data;
        /// its unlock marks the stage upgrade as bought.
        /// </summary>
        private PerkModel m_TargetPerk;
        private bool m_StageUpgradePurchased = false;
        private bool m_StageUpgradeHighlighted = false;
        private bool m_EncoreComplete = false;
        private bool m_PopupShown = false;
        private bool m_PopupComplete = false;
        private Button.ButtonClickedEvent m_PopupButtonClickEvent;

        public FirstEncoreSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, 
            string sequenceKey) : 
            base(dataContainer, persistentData, sequenceKey)
        {
            m_EncoreComplete = isComplete;
            m_TargetPerk = m_DataContainer.perkModelList.Find(x=>x.perkData == m_DataContainer.perkTiers[0].m_Perks[0]);
        }

        #region getters
        private FormulaData m_FormulaData
        {
            get { return m_DataContainer.formulaData; }
        }

        private ProgressionModel m_ProgressionModel
        {
            get { return m_DataContainer.progressionModel; }
        }

        private RewindMenuModel m_RewindModel
        {
            get { return m_DataContainer.rewindMenuModel; }
        }
        #endregion

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence)
            {
                if (m_EncoreComplete)
                {
                    // Steps run in order across polls: show the popup once, then after its click
                    // highlight the upgrade once, then wait for the purchase. m_PopupShown and
                    // m_StageUpgradeHighlighted keep each step from repeating.
                    if (!m_PopupShown)
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
                        m_MainModel.connectPopupButton += OnPopupButtonConnect;
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowEncorePopup, this);
                        m_RewindModel.onRewind -= OnEncore;
                        m_PopupShown = true;
                    }
                    else if (m_PopupComplete)
                    {
                        if (!m_StageUpgradeHighlighted)
                        {
                            // The popup click has done its job, so its listener is removed here
                            // rather than in EndSequenceHelper.
                            m_PopupButtonClickEvent.RemoveListener(ClickHandler);
                            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightStageUpgrade, this);
                            m_TargetPerk.onPerkUnlocked += OnPerkUnlocked;
                            m_StageUpgradeHighlighted = true;
                        }
                        else if (m_StageUpgradePurchased)
                        {
                            EndSequence(true);
                        }
                        else
                        {
                            // While waiting for the purchase, each poll re-sends the highlight.
                            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightStageUpgrade, this);
                        }
                    }
                }
                else
                {
                    // Re-sent on every poll while waiting for the encore, keeping the pointer on
                    // the button.
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightEncoreButton, this);
                }
            }
            else if (m_ProgressionModel.stageProgression >= m_FormulaData.m_PrestigeOnboardingLevel   
                && m_MainModel.SetCurrentSequence(this))
            {
                m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightEncoreButton, this);
                m_RewindModel.onRewind += OnEncore;
            }
        }

        private void OnPerkUnlocked(int id)
        {
            OnPerkPurchased();
        }

        private void OnPerkPurchased()
        {
            m_StageUpgradePurchased = true;
        }

        protected override void EndSequenceHelper()
        {
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            m_TargetPerk.onPerkUnlocked -= OnPerkUnlocked;
        }

#region event handlers
        private void OnPopupButtonConnect(Button.ButtonClickedEvent clickEvent, EOnboardingSequenceLabel label)
        {
            if (label == EOnboardingSequenceLabel.ShowEncorePopup)
            {
                m_PopupButtonClickEvent = clickEvent;
                m_PopupButtonClickEvent.AddListener(ClickHandler);
                m_MainModel.connectPopupButton -= OnPopupButtonConnect;
            }
        }

        private void ClickHandler()
        {
            m_PopupComplete = true;
            // Checks the perk level at click time so an upgrade bought before the popup closed
            // still counts; with level 0 the flag stays false and the upgrade is highlighted
            // instead.
            m_StageUpgradePurchased = m_TargetPerk.level > 0;
        }

        private void OnEncore()
        {
            m_EncoreComplete = true;
        }
#endregion
    }
}
