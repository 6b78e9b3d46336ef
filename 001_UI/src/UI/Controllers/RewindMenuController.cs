/*
 * Drives the rewind menu. It listens to RewindMenuModel's toggle event to show or hide the
 * PrestigeMenuView, and wires the view's buttons and popups to handlers that spend prestige points
 * or hard currency on perks and then refresh the view. Buying a perk runs OnPurchaseButtonClicked,
 * OnPerkPurchased, then OnSacrificeConfirmed into OnPurchaseConfirmed. Levelling one up runs
 * OnPerkLevelupClicked, then OnPerkLevelupConfirmed. Both flows carry the chosen row in
 * m_LevelUpPerkIndex from click to confirm. The rewind goes from the confirm popup through the
 * ticket rip and the moment view to TriggerRewind, which awards the reward and resets the models.
 */
using System;
using System.Collections.Generic;
using Data;
using UI.Models;
using UI.Views;
using UnityEngine;

namespace UI.Controllers
{
    public class RewindMenuController
    {
        PrestigeMenuView      m_MainView;
        DataContainer         m_DataContainer;
        /// <summary>
        /// Row index kept between a click and its confirm button. After OnPerkPurchased it indexes
        /// the perks for sale; after OnPerkLevelupClicked it indexes the purchased perks, so its
        /// meaning depends on which popup was opened last.
        /// </summary>
        int                   m_LevelUpPerkIndex;

        public RewindMenuController(DataContainer dataContainer, PrestigeMenuView view)
        {
            m_DataContainer = dataContainer;

            m_RewindMenuModel.onMenuToggleEvent += OnMenuHeightChanged;

            if (null != view)
            {
                var data = m_DataContainer.menuData;

                m_MainView = view;
                m_MainView.Init(data.maxHeight, data.minHeight);

                m_MainView.prestigeBtn.onClick.AddListener(OnRewindButtonClicked);
                m_MainView.confirmPopup.canceledPressed += OnRewindCanceled;
                // Confirming first hides the ticket through OnTicketRip; only when the rip
                // completes does OnRewindConfirmed activate the moment view.
                m_MainView.confirmPopup.confirmPressed += OnTicketRip;
                m_MainView.confirmPopup.ticketRipComplete += OnRewindConfirmed;
                m_MainView.purchasePerksButton.onClick.AddListener(OnPurchaseButtonClicked);
                m_MainView.purchasePopup.closeButton.onClick.AddListener(OnPurchaseCanceled);

                // The moment view gets TriggerRewind as its callback; OnRewindConfirmed only
                // activates that view, and the models are rewound inside TriggerRewind.
                m_MainView.momentView.prestigeScreenActive = TriggerRewind;

                m_MainView.closeButton.onClick.AddListener(OnCloseButtonClicked);

                m_ProgressionModel.onStageChanged += (x) => SetNumberOfFansToBeEarned();
                // These lambdas, and the two sacrifice buttons below, read m_LevelUpPerkIndex when
                // clicked rather than when subscribed, so they act on the row chosen most
                // recently.
                m_MainView.confirmFanSacrifice.confirmButton.onClick.AddListener(() => OnSacrificeConfirmed(m_LevelUpPerkIndex));
                m_MainView.confirmFanSacrifice.cancelButton.onClick.AddListener(OnSacrificeCanceled);

                m_MainView.selectFanOrHCSacrificeView.fanSacrifice.onClick.AddListener(() => OnPerkLevelupConfirmed(m_LevelUpPerkIndex, false));
                m_MainView.selectFanOrHCSacrificeView.hcPurchase.onClick.AddListener(() => OnPerkLevelupConfirmed(m_LevelUpPerkIndex, true));
                m_MainView.selectFanOrHCSacrificeView.cancelCross.onClick.AddListener(() => m_MainView.HideSelectSacrificePopup());

                // A starting tournament enters the same sequence as confirming in the popup,
                // beginning at the moment view.
                m_TournamentModel.onTournamentStart += OnRewindConfirmed;
            }
        }

        /// <summary>
        /// Each shortcut reads the container on every access and returns whatever model it holds at
        /// that moment.
        /// </summary>
        RewindMenuModel           m_RewindMenuModel       { get { return m_DataContainer.rewindMenuModel; } }
        ProgressionModel          m_ProgressionModel      { get { return m_DataContainer.progressionModel; } }
        CurrencyModel             m_CurrencyModel         { get { return m_DataContainer.currencyModel; } }

        List<PerkModel>           m_PerkModelList         { get { return m_DataContainer.perkModelList; } }
        FormulaData               m_FormulaData           { get { return m_DataContainer.formulaData; } }
        StatTrackingModel         m_StatTrackingModel     { get { return m_DataContainer.statTrackingModel; } }
        OnboardingModel           m_OnboardingModel       { get { return m_DataContainer.onboardingModel; } }
        TournamentGhostRecordingModel m_GhostModel        { get { return m_DataContainer.ghostModel; } }
        TournamentModel           m_TournamentModel       { get { return m_DataContainer.tournamentModel; } }

        public void OnPerkPurchased(int index)
        {
            //Get the perk at the chosen index
            var perksForSale = m_RewindMenuModel.GetPerksForSale();
            // Costs are collected for every perk for sale so the chosen one can be read by index.
            // Each PerkData needs a matching PerkModel, since List.Find returns null when none
            // matches.
            var costPerksForSale = new List<int>(perksForSale.Count);
            foreach (PerkData p in perksForSale)
            {
                var pm = m_PerkModelList.Find(x => x.perkData == p);
                costPerksForSale.Add(pm.m_Tier.m_Cost);
            }

            // Stored for the confirm button, which calls OnSacrificeConfirmed with this index.
            m_LevelUpPerkIndex = index;
            m_MainView.confirmFanSacrifice.SetPurchaseMessage(perksForSale[index].m_PerkName, costPerksForSale[index].ToString());
            m_MainView.ShowFanSacrificePopup();
        }

        /*
         * The controller handles the perk selection here rather than within the model code,
         * because the controller stil needs to update the relevant model, when the player purchased a perk
         * Updating the model includes:
         * - Removing old perk from "to be sold"
         * - Updating all purchased perks
         * - Updating all perks for sale
         * - subtracting the right amount of prestige point */
        public void OnPurchaseConfirmed(int index)
        {
            //Get the perk at the chosen index
            var purchasedPerkData =
                m_RewindMenuModel.GetPerksForSale()[index];

            // Affordability is checked again at confirm time; if it fails, nothing is charged and
            // both the popup and the purchase screen stay open.
            var model = m_PerkModelList.Find(x => x.perkData == purchasedPerkData);
            if (model.canAfford)
            {
                //Remove purchasing costs
                m_ProgressionModel.prestigePoints -= model.purchaseCost;

                //LevelUp the perk
                model.LevelUp(false);

                //Update everything that has to be updated after a purchase
                UpdatePurchasedModels();
                // These refreshes run after the charge and LevelUp, so the balances, damage
                // multiplier and fan reward on screen include the purchase.
                UpdatePrestigePointsAndHC();
                UpdateUpgradeDamage();
                SetNumberOfFansToBeEarned();

                m_StatTrackingModel[StatTrackingData.EStatType.bought_perks]++;
                m_MainView.HideFanSacrificePopup();
                m_MainView.HidePurchaseScreen();
            }
        }

        public void UpdatePurchasedModels()
        {
            // Builds four parallel lists in model order, so index i in each list and row i in the
            // view describe the same purchased perk.
            var perkList = new List<PerkData>();
            var levelList = new List<int>();
            var costList = new List<int>();
            var hcCostList = new List<int>();
            foreach (var model in m_RewindMenuModel.GetPurchasedPerks())
            {
                perkList.Add(model.perkData);
                levelList.Add(model.level);
                costList.Add(model.upgradeCost);
                hcCostList.Add(model.upgradeHCCost);
            }

            m_RewindMenuModel.GetPurchasedPerks();
            m_MainView.SetPurchasedPerks(perkList, levelList, costList, hcCostList);

            // The rows are reused, so each refresh replaces a row's listener rather than adding one.
            for (var i = 0; i < m_MainView.purchasedPerks.Count; i++)
            {
                // Copied per iteration because the lambda captures the variable; capturing i
                // itself would give every listener the value i has after the loop ends.
                int perkIndex = i;
                m_MainView.purchasedPerks[i].levelUpBtn.onClick.RemoveAllListeners();
                m_MainView.purchasedPerks[i].levelUpBtn.onClick.AddListener(() => OnPerkLevelupClicked(perkIndex));
                // A row is enabled when either prestige points or hard currency can pay, matching
                // the two choices in the select popup.
                var canDoSomething = m_RewindMenuModel.GetPurchasedPerks()[i].canAfford
                    || m_RewindMenuModel.GetPurchasedPerks()[i].canAffordHC;
                m_MainView.SetPurchasedEnabled(i, canDoSomething);
            }
            // With nothing left for sale, the purchase button is recoloured as disabled and made
            // non-interactable; otherwise it uses the primary palette.
            m_MainView.purchasePerksButton.GetComponent<Style.ButtonColorizer>().palletKey =
                m_RewindMenuModel.GetPerksForSale().Count <= 0 ? Style.ButtonPallet.EKey.Disabled : Style.ButtonPallet.EKey.Primary;
            m_MainView.purchasePerksButton.interactable = m_RewindMenuModel.GetPerksForSale().Count > 0;
        }

        public void OnPerkLevelupClicked(int index)
        {
            // Remembered so that the fan and HC buttons in the select popup level up this
            // purchased perk.
            m_LevelUpPerkIndex = index;
            m_MainView.selectFanOrHCSacrificeView.SetUpgradeMessage(
                m_RewindMenuModel.GetPurchasedPerks()[index].perkData.m_PerkName,
                m_RewindMenuModel.GetPurchasedPerks()[index].upgradeCost.ToString(),
                m_RewindMenuModel.GetPurchasedPerks()[index].upgradeHCCost.ToString());

            // HC affordability is passed first, then prestige point affordability.
            m_MainView.selectFanOrHCSacrificeView.SetEnabled(
                m_RewindMenuModel.GetPurchasedPerks()[index].canAffordHC,
                m_RewindMenuModel.GetPurchasedPerks()[index].canAfford);

            m_MainView.ShowSelectSacrificePopup();
        }

        public void OnPerkLevelupConfirmed(int index, bool hc)
        {
            // Affordability is rechecked for the chosen currency; if it fails nothing is spent,
            // but the popup still closes at the end.
            PerkModel model = m_RewindMenuModel.GetPurchasedPerks()[index];
            if (hc)
            {
                if (model.canAffordHC)
                {
                    // The cost is read and charged before UpgradePerk calls LevelUp, so the player
                    // is charged the cost for the current level.
                    m_CurrencyModel.SubtractHardCurrency(model.upgradeHCCost);
                    m_DataContainer.telemetryModel.HCSpent("stage upgrade", model.perkData.m_PerkName, model.upgradeHCCost);
                    UpgradePerk(model, true);
                }
            }
            else
            {
                if (model.canAfford)
                {
                    // The fan option pays in prestige points, also at the cost read before the
                    // level changes.
                    m_ProgressionModel.prestigePoints -= model.upgradeCost;
                    UpgradePerk(model, false);
                }
            }
            m_MainView.HideSelectSacrificePopup();

        }

        private void UpgradePerk(PerkModel model, bool hc)
        {
            // The caller has already charged the matching balance; the refreshes follow LevelUp so
            // they show the new level and costs.
            model.LevelUp(hc);

            UpdatePurchasedModels();
            UpdatePrestigePointsAndHC();
            UpdateUpgradeDamage();
            SetNumberOfFansToBeEarned();

            m_StatTrackingModel[StatTrackingData.EStatType.upgraded_perks]++;
            // Notifications are refreshed last, once levels and balances have changed.
            m_DataContainer.callToActionModel.UpdateNotifications();
        }

        public void UpdatePrestigePointsAndHC()
        {
            m_MainView.SetPrestigePointsAndHC(
                    m_ProgressionModel.prestigePoints,
                                              m_RewindMenuModel.prestigeReward,
                                              m_FormulaData.m_PrestigePulseRatio,
                                              m_FormulaData.m_PrestigePulseMinimum,
                    m_CurrencyModel.hardCurrency);
        }

        public void UpdateUpgradeDamage()
        {
            m_MainView.setUpgradeDamage(NumberStringGenerator.GetStringWithDecimals(m_DataContainer.heroModel.perkDamageMultiplier));
        }

        void SetNumberOfFansToBeEarned()
        {
            // The bonus is scaled by 100 before it is shown, so a bonus of 0.25 is passed as 25.
            m_MainView.SetNumberOfFans(m_RewindMenuModel.prestigeReward, 100f * m_DataContainer.currencyModel.totalPrestigePointBonus);
        }

        public void ShowView()
        {
            // The view is activated first, and each refresh then reads live model values, so
            // reopening shows current numbers.
            m_MainView.gameObject.SetActive(true);
            UpdatePrestigePointsAndHC();
            UpdateUpgradeDamage();
            SetNumberOfFansToBeEarned();
            UpdatePurchasedModels();
        }

        public void HideView()
        {
            // Also closes the rewind confirm popup and the purchase screen, so neither is still
            // open the next time the view appears.
            m_MainView.HideConfirmPopup();
            OnPurchaseCanceled();
            m_MainView.gameObject.SetActive(false);
        }

        public void OnMenuHeightChanged(bool show)
        {
            if(show)
            {
                ShowView();
            }
            else
            {
                HideView();
            }
        }

        public void OnCloseButtonClicked()
        {
            // Only tells the model to close; nothing in the view is hidden directly here.
            m_RewindMenuModel.CloseMenu();
        }

        public void OnRewindButtonClicked()
        {
            // The bonus value is multiplied by 100 for display, so 0.5 becomes 50.
            m_MainView.confirmPopup.SetPrestigeReward(m_RewindMenuModel.prestigeReward.ToString(),
                                                              (m_FormulaData.m_PrestigeBonusIncomeValue*100).ToString());
            m_MainView.ShowConfirmPopup();
        }

        public void OnRewindConfirmed()
        {
            m_MainView.momentView.Activate();
        }

        void OnTicketRip()
        {
            // The ticket stays hidden during the rip; TriggerRewind shows it again at the end of
            // the rewind.
            m_MainView.SetShowTicket(false);
        }

        void TriggerRewind(PrestigeMomentView.ViewData data)
        {
            //Close the rewind menu
            m_RewindMenuModel.CloseMenu();
            m_MainView.HideConfirmPopup();
            HideView();

            //log that the player made an encore
            m_StatTrackingModel[StatTrackingData.EStatType.Encores]++;

            //Grab the values to display on the moment view
            data.prestigePointsGained = m_RewindMenuModel.prestigeReward;
            // The reward is read and added before RewindModels runs, so the moment view and the
            // new balance both use the reward as it stood before the rewind.
            m_ProgressionModel.prestigePoints += m_RewindMenuModel.prestigeReward;
            data.totalPrestigePoints = m_ProgressionModel.prestigePoints;
            data.newGoldBonus = m_CurrencyModel.totalPrestigePointBonus;

            //Log telemetry
            m_DataContainer.telemetryModel.Encore();

            //Rewind!
            m_RewindMenuModel.RewindModels();

            //record a ghost 
            m_GhostModel.StartRecording();

            // Restores the ticket hidden by OnTicketRip so the next rewind starts with it visible.
            m_MainView.SetShowTicket(true);
        }

        public void OnRewindCanceled()
        {
            m_MainView.HideConfirmPopup();
        }

        public void OnPurchaseButtonClicked()
        {
            var perksForSale = m_RewindMenuModel.GetPerksForSale();
            // Same cost lookup as in OnPerkPurchased, which rebuilds it when a row is clicked.
            var costPerksForSale = new List<int>(perksForSale.Count);
            foreach(PerkData p in perksForSale)
            {
                var pm = m_PerkModelList.Find(x => x.perkData == p);
                costPerksForSale.Add(pm.m_Tier.m_Cost);
            }

            m_MainView.SetPerksForSale(perksForSale, costPerksForSale);

            // As with purchased perks, reopening the purchase screen replaces each row's listener.
            for (var i = 0; i < m_MainView.perksForSale.Count; i++)
            {
                int perkIndex = i;
                m_MainView.perksForSale[i].purchaseButton.onClick.RemoveAllListeners();
                m_MainView.perksForSale[i].purchaseButton.onClick.AddListener(() => OnPerkPurchased(perkIndex));
                // This lambda runs at once, so using i directly is fine here; a row is enabled
                // only when its perk can be afforded.
                m_MainView.SetSellingEnabled(i, m_PerkModelList.Find(x => x.perkData == m_RewindMenuModel.GetPerksForSale()[i]).canAfford);
            }

            m_MainView.ShowPurchaseScreen();
        }

        public void OnPurchaseCanceled()
        {
            m_MainView.HidePurchaseScreen();
        }

        public void OnSacrificeConfirmed(int index)
        {
            // The fan sacrifice confirm is the purchase confirm; the index is the one
            // OnPerkPurchased stored in m_LevelUpPerkIndex.
            OnPurchaseConfirmed(index);
        }

        public void OnSacrificeCanceled()
        {
            m_MainView.HideFanSacrificePopup();
        }
    }
}
