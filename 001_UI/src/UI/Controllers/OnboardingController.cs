/*
 * Turns onboarding sequence labels raised by the onboarding model's outgoing event into view
 * actions. These actions show or hide the start-tapping prompt, point at a highlight target, open
 * tutorial or rate-game popups, set up the idle gold ad offer, or open the store page. For popups,
 * the button event returned by the view is passed back to the model together with a label through
 * connectPopupButton. The constructor subscribes to the model event and wires the popup close
 * buttons, so the container's onboarding model and the view's popups must already exist when it is
 * built.
 */
namespace UI.Controllers
{
    using System.Collections.Generic;
    using HfxLocalization.UI;
    using UI;
    using UI.Views;
    using UI.Models;
    using OnboardingSequences = UI.Models.OnboardingSequences;
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class OnboardingController
    {
        OnboardingView m_MainView;
        DataContainer m_DataContainer;

        public OnboardingController(DataContainer dataContainer, OnboardingView obView)
        {
            m_DataContainer = dataContainer;
            m_MainView = obView;

            // m_OnboardingModel reads m_DataContainer, so the container has to be assigned before
            // this subscription.
            m_OnboardingModel.outgoingEvent += this.HandleOnboardingEvent;

            // These listeners close their popups on every click, apart from any labels connected
            // later in HandleOnboardingEvent.
            m_MainView.tutorialPopupView.continueButton.onClick.AddListener(m_MainView.HidePopup);
            m_MainView.rateGamePopup.confirmClickEvent.AddListener(m_MainView.HideRateGamePopup);
            m_MainView.rateGamePopup.declineClickEvent.AddListener(m_MainView.HideRateGamePopup);
        }

        /// <summary>
        /// Each property reads the container on every access. The sidekick and skill properties
        /// take the first element of their lists, so those lists must not be empty when they are
        /// read.
        /// </summary>
        OnboardingModel m_OnboardingModel => m_DataContainer.onboardingModel;
        HeroModel m_HeroModel => m_DataContainer.heroModel;
        CurrencyModel m_CurrencyModel => m_DataContainer.currencyModel;
        SidekickModel m_SidekickModel => m_DataContainer.sidekickModelList[0];
        SkillModel m_SkillModel => m_DataContainer.skillModelList[0];
        ProgressionModel m_ProgressionModel => m_DataContainer.progressionModel;
        EnemyModel m_EnemyModel => m_DataContainer.enemyModel;
        InventoryModel m_InventoryModel => m_DataContainer.inventoryModel;
        List<PerkModel> m_PerkModelList => m_DataContainer.perkModelList;
        AdModel m_AdModel => m_DataContainer.adModel;

        MenuModel m_HeroMenuModel => m_DataContainer.mainHeroMenuModel;
        MenuModel m_SidekickMenuModel => m_DataContainer.sidekickMenuModel;
        MenuModel m_RewindMenuModel => m_DataContainer.rewindMenuModel;

        void OpenStorePage(string storeDomain, string hyplink)
        {
            // The domain and the path are joined exactly as given, with no separator inserted.
            Application.OpenURL(storeDomain + hyplink);
        }

        /// <summary>
        /// An empty delegate, passed to OnStateGenerateAd in the idle gold case.
        /// </summary>
        void FillerFunction() { }

        /// <summary>
        /// Labels not listed in the switch do nothing. Some DisplayPointer targets get an extra
        /// true; for the encore button that value is anyMenuOpen.
        /// </summary>
        void HandleOnboardingEvent(OnboardingSequences.EOnboardingSequenceLabel label)
        {
            switch (label)
            {
                case OnboardingSequences.EOnboardingSequenceLabel.ShowStartTapping:
                    m_MainView.ShowStartTapping();
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HideStartTapping:
                    m_MainView.HideStartTapping();
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HighlightUpgradeMainHero:
                    m_MainView.DisplayPointer(EOnboardingHighlightTarget.HeroUpgrade);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HighlightMainHeroQuickbuy:
                    m_MainView.DisplayPointer(EOnboardingHighlightTarget.HeroQuickbuy, true);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HighlightFirstSidekick:
                    m_MainView.DisplayPointer(EOnboardingHighlightTarget.SidekickUpgrade);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HighlightSidekickQuickbuy:
                    m_MainView.DisplayPointer(EOnboardingHighlightTarget.SidekickQuickbuy, true);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HighlightPlayerSkill:
                    m_MainView.DisplayPointer(EOnboardingHighlightTarget.HeroAbility);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HighlightEncoreButton:
                    // While the prestige confirmation popup is active, the pointer is hidden
                    // instead of drawn over it.
                    if (!m_MainView.confirmPrestigePopupView.gameObject.activeSelf)
                    {
                        m_MainView.DisplayPointer(
                            EOnboardingHighlightTarget.EncoreButton,
                            m_MainView.anyMenuOpen);
                    }
                    else
                    {
                        m_MainView.HidePointer();
                    }
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HighlightStageUpgrade:
                    // While the fan sacrifice confirmation popup is active, the pointer is hidden
                    // instead.
                    if (!m_MainView.confirmFanSacrificePopupView.gameObject.activeSelf)
                    {
                        m_MainView.DisplayPointer(EOnboardingHighlightTarget.StageUpgrade);
                    }
                    else
                    {
                        m_MainView.HidePointer();
                    }
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HighlightFightBossButton:
                    m_MainView.DisplayPointer(EOnboardingHighlightTarget.FightButton, true);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HighlightBonusMultiplier:
                    m_MainView.DisplayPointer(EOnboardingHighlightTarget.BonusMultiplierButton, true);
                    break;

                case OnboardingSequences.EOnboardingSequenceLabel.ShowFailBossPopup:
                    // Each tutorial popup's button event is connected with the popup's own label,
                    // except the sidekick popup.
                    m_OnboardingModel.connectPopupButton(
                        m_MainView.ShowTutorialPopup(EOnboardingPopup.FailBoss),
                        OnboardingSequences.EOnboardingSequenceLabel.ShowFailBossPopup);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.ShowSidekickBurnoutPopup:
                    m_OnboardingModel.connectPopupButton(
                        m_MainView.ShowTutorialPopup(EOnboardingPopup.SidekickBurnout),
                        OnboardingSequences.EOnboardingSequenceLabel.ShowSidekickBurnoutPopup);

                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.ShowEncorePopup:
                    m_OnboardingModel.connectPopupButton(
                        m_MainView.ShowTutorialPopup(EOnboardingPopup.FirstEncore),
                        OnboardingSequences.EOnboardingSequenceLabel.ShowEncorePopup);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.ShowConsumablesPopup:
                    m_OnboardingModel.connectPopupButton(
                        m_MainView.ShowTutorialPopup(EOnboardingPopup.Consumables),
                        OnboardingSequences.EOnboardingSequenceLabel.ShowConsumablesPopup);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.ShowMaxInventoryPopup:
                    m_OnboardingModel.connectPopupButton(
                        m_MainView.ShowTutorialPopup(EOnboardingPopup.MaxInventory),
                        OnboardingSequences.EOnboardingSequenceLabel.ShowMaxInventoryPopup);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.ShowSidekickPopup:
                    // This button is connected with HighlightFirstSidekick, not with
                    // ShowSidekickPopup.
                    m_OnboardingModel.connectPopupButton(
                        m_MainView.ShowTutorialPopup(EOnboardingPopup.Sidekicks),
                        OnboardingSequences.EOnboardingSequenceLabel.HighlightFirstSidekick);

                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.ShowIdleGoldPopup:
                    // The accumulated idle gold is formatted into the localized text through
                    // string.Format, and the offer shows that amount and twice it. Example: 1500
                    // accumulated gives 1500 and 3000, both formatted by NumberStringGenerator.
                    double idleCollectAccumulated = m_DataContainer.idleFarmModel.IdleCurrencyAccumulated;
                    string msg = string.Format(
                        TextLocalizationHelper.ExpandLocPlaceholders(m_MainView.idleGoldPopupText),
                        NumberStringGenerator.GetString(idleCollectAccumulated));
                    m_AdModel.OnStateGenerateAd(
                        msg,
                        NumberStringGenerator.GetString(idleCollectAccumulated),
                        m_MainView.goldIcon,
                        m_MainView.idleGoldClaimText,
                        NumberStringGenerator.GetString(idleCollectAccumulated * 2),
                        m_MainView.goldIcon,
                        FillerFunction,
                        false,
                        true,
                        false,
                        string.Empty);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.ShowRateGamePopup:
                    UnityEngine.UI.Button.ButtonClickedEvent confirmClickEvent, declineClickEvent;
                    // The view returns both click events through out parameters. Each is connected
                    // to its own label, so confirm and decline can be told apart.
                    m_MainView.ShowRateGamePopup(out confirmClickEvent, out declineClickEvent);
                    m_OnboardingModel.connectPopupButton(
                        confirmClickEvent,
                        OnboardingSequences.EOnboardingSequenceLabel.ConnectConfirmButton);
                    m_OnboardingModel.connectPopupButton(
                        declineClickEvent,
                        OnboardingSequences.EOnboardingSequenceLabel.ConnectDeclineButton);
                    break;


                case OnboardingSequences.EOnboardingSequenceLabel.OpenRateGame:
                    // Opens the popup's store page joined with its rate URL.
                    OpenStorePage(m_MainView.rateGamePopup.storePage, m_MainView.rateGamePopup.rateURL);
                    break;
                case OnboardingSequences.EOnboardingSequenceLabel.HideOnboardingPointer:
                    m_MainView.HidePointer();
                    break;
            }
        }
    }
}
