/*
 * Runs the game's economy systems through a fresh GameScene per test: prestige and perks, the gem
 * and real-money shop, inventory slots and consumables, idle gold, the satyr, and ads. Tests click
 * named buttons through Run, whose returned screen text is checked directly in some assertions,
 * and read currencies and levels from the scene's DataContainer. Money, chances and ad flags are
 * often set on the models first so a single path can be forced. Real-money buys stay unpaid unless
 * MSDK's paid switch is turned on.
 */
using System;
using System.Linq;
using Data;
using Start;
using UI.Models;
using UI.Views;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Prestige, perks, shop, inventory, idle gold and ads, run through the start program's own
    /// scene (GameScene) with typed commands on a fresh save folder.
    /// </summary>
    public class EconomyTests : GameTestBase
    {
        [Fact]
        public void AnEncoreResetsTheGigAndGrantsItsFansWhichBuyAPerk()
        {
            GameScene scene = StartGame(true);
            Run(scene, "click debugMenuButton");
            // Twelve stage increases from stage 1 reach stage 13, the stage the expected prestige
            // reward is computed for.
            Run(scene, Enumerable.Repeat("click increaseStageButton", 12).ToArray());
            DataContainer data = scene.dataContainer;
            int reward = data.formulaData.CalculatePrestigeProgressReward(13);
            Assert.Equal(reward, data.rewindMenuModel.prestigeReward);

            // Opens the prestige menu, confirms the encore, and waits for it to finish.
            Run(scene, "click backButton", "click m_MenuButtons[2]/menuButton", "click prestigeBtn", "click ConfirmedPressed", "wait 5");

            Assert.Equal(1, data.progressionModel.stageProgression);
            Assert.Equal(reward, data.progressionModel.prestigePoints);
            Assert.Contains("GameplayView/stageText: Gig 1", ScreenOf(scene));
            Assert.Contains("momentView/resultsRoot/pointsGainedText: +" + reward, ScreenOf(scene));

            // Continues past the results screen, opens the perk shop and buys the first perk for
            // sale; the screen text must show the spend confirmation.
            Assert.Contains("confirmFanSacrifice/bodyText: Spend ", Run(scene, "click momentView/resultsRoot/continueButton", "click m_MenuButtons[2]/menuButton",
                "click purchasePerksButton", "click perkForSalePrefab(Clone)/purchaseButton"));
            Run(scene, "click confirmFanSacrifice/confirmButton");
            PerkModel perk = data.perkModelList.Single(x => x.level > 0);
            // Exactly one perk has a level after the confirm, and the fans drop by that perk's
            // purchase cost.
            Assert.Equal(reward - perk.purchaseCost, data.progressionModel.prestigePoints);
            // Its stage part shows, and the perks for sale went with the purchase screen.
            StageView stage = Find<StageView>();
            // The stage part's object name is its number padded to two digits, so part 3 is
            // "03StagePart".
            Assert.True(stage.transform.Find(perk.perkData.stagePartNumber.ToString("00") + "StagePart").gameObject.activeSelf);
            Assert.Single(stage.GetComponentsInChildren<SpriteRenderer>());
            Assert.False(scene.Click("perkForSalePrefab(Clone)/purchaseButton"));
            int points = data.progressionModel.prestigePoints;
            // The points and the upgrade cost are read before the upgrade, because both change
            // once the upgrade is paid.
            int upgradeCost = perk.upgradeCost;
            Assert.Contains("selectFanOrHCSacrificeView/bodyText: Upgrade ", Run(scene, "click levelUpBtn"));
            Run(scene, "click fanSacrifice");
            Assert.Equal(2, perk.level);
            Assert.Equal(points - upgradeCost, data.progressionModel.prestigePoints);

            // The next encore waits for its own confirm.
            Run(scene, "click prestigeBtn", "wait 2");
            // The second encore stops at its confirm popup instead of resetting straight away.
            Assert.Contains("confirmPopup/bodyText", ScreenOf(scene));
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void AConsumableIsBoughtWithGemsAndARealMoneyPackComesBackUnpaid()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            data.currencyModel.AddHardCurrency(100);
            Run(scene, "click m_MenuButtons[3]/menuButton", "click m_SecondaryItemViewPrefab(Clone)/purchaseButton");
            // The clicked item is matched to the first store entry that isn't a gold pile. It must
            // land in slot 0 and cost its gem price.
            ConsumableMenuModel.ConsumablePurchase bought = data.shopMenuModel.secondaryStore.First(x => x.consumable.m_Effect != EConsumableEffect.GoldPile);
            Assert.Equal(100 - bought.price, data.currencyModel.hardCurrency);
            Assert.Same(bought.consumable, data.inventoryModel.GetConsumableInSlot(0));

            Run(scene, "click m_PrimaryShopItemPrefab(Clone)/purchaseButton#2", "click restorePurchaseButton");

            // The unpaid real-money pack and the restore change nothing: gems stay where the
            // consumable left them and gold stays at 0.
            Assert.Equal(100 - bought.price, data.currencyModel.hardCurrency);
            Assert.Equal(0d, data.currencyModel.softCurrency);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void ConsumablesFillTheSlotsAreUsedAndAFullInventoryWarns()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            data.currencyModel.AddHardCurrency(1000);
            Run(scene, "click m_MenuButtons[3]/menuButton");
            // One purchase per inventory slot fills the inventory exactly without raising the
            // warning.
            for (int i = 0; i < data.inventoryModel.maxSlots; i++)
            {
                Run(scene, "click m_SecondaryItemViewPrefab(Clone)/purchaseButton#6");
            }
            Assert.False(Find<FullInventoryPurchaseWarningPopupView>().isOpen);

            Assert.Contains("fullInventoryPopup/bodyText: Your inventory is full", Run(scene, "click m_SecondaryItemViewPrefab(Clone)/purchaseButton#6"));
            Assert.True(Find<FullInventoryPurchaseWarningPopupView>().isOpen);

            int level = data.heroModel.level;
            // Uses the consumable in slot 0: the slot empties and the hero gains levels.
            Run(scene, "click cancelButton", "click toggleHeightBtn", "click m_ConsumableViewList0");
            Assert.Null(data.inventoryModel.GetConsumableInSlot(0));
            Assert.True(data.heroModel.level > level);
        }

        [Fact]
        public void ARehearsalGivesEachHiredBandmateItsLevelsOnce()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            data.sidekickModelList[0].level = 1;
            ConsumableData rehearsal = data.consumableData.First(x => x.m_Effect == EConsumableEffect.AddLevelSidekicks);
            int slot = data.inventoryModel.AddConsumable(rehearsal);

            Run(scene, "wait 0.1", "click m_ConsumableViewList" + slot, "wait 0.1");

            // Only the hired bandmate gains levels. Example: level 1 plus an effect amount of 5
            // gives 6, and the unhired one stays at 0.
            Assert.Equal(1 + (int)rehearsal.m_EffectAmount, data.sidekickModelList[0].level);
            Assert.Equal(0, data.sidekickModelList[1].level);
        }

        [Fact]
        public void DropsKeepTheAskedRarityUnlessTheUltraRareChanceUpgradesThem()
        {
            GameScene scene = StartGame();
            ConsumableDropRateModel drops = scene.dataContainer.dropRateModel;
            // A chance of −1 never upgrades, so twenty draws all keep the rarity asked for; a
            // chance of 1 upgrades even a common draw to ultra rare.
            drops.extraUltraRareChance = -1f;
            Assert.All(Enumerable.Range(0, 20).Select(i => drops.GetRandomConsumable(EConsumableRarity.Uncommon)), c => Assert.Equal(EConsumableRarity.Uncommon, c.m_Rarity));

            drops.extraUltraRareChance = 1f;
            Assert.Equal(EConsumableRarity.UltraRare, drops.GetRandomConsumable(EConsumableRarity.Common).m_Rarity);
        }

        [Fact]
        public void ASlotBoughtThroughThePaidStoreAddsASlot()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            int slots = data.inventoryModel.maxSlots;
            Run(scene, "click m_MenuButtons[3]/menuButton");
            Run(scene, "click m_PrimaryShopItemPrefab(Clone)/purchaseButton");
            // The first, unpaid slot purchase adds no slot.
            Assert.Equal(slots, data.inventoryModel.maxSlots);

            MSDK.StandIn_SetPurchasesPaid(true);
            Run(scene, "click m_PrimaryShopItemPrefab(Clone)/purchaseButton");

            // Once purchases are paid, the same click adds the number of slots set on the
            // unlock-slot purchase.
            Assert.Equal(slots + data.shopMenuModel.unlockSlotPurchase.slots, data.inventoryModel.maxSlots);
        }

        [Fact]
        public void TheIdleGoldPopupGivesTheBandmatesGoldEarnedWhilePaused()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            data.sidekickModelList[0].level = 100;
            Assert.True(data.sidekickMenuModel.totalSidekickDps > 0d);
            double gold = data.currencyModel.softCurrency;

            Run(scene, "pause");
            // The pause time is moved ten minutes back, so resuming counts ten minutes of idle
            // gold at level 100's DPS.
            data.idleFarmModel.dateTime = DateTime.UtcNow.AddMinutes(-10);
            Run(scene, "resume");

            Assert.True(data.idleFarmModel.IdleCurrencyAccumulated >= 1d);
            // All the idle gold is added to the balance, compared to six decimal places.
            Assert.Equal(gold + data.idleFarmModel.IdleCurrencyAccumulated, data.currencyModel.softCurrency, 6);
            Assert.Contains("IdleGoldPopupView", ScreenOf(scene));
        }

        [Fact]
        public void TheIdleAbilityButtonOffersTheAdWhoseRewardStartsTheBoost()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            Run(scene, "wait 6");
            data.adModel.adLoaded = false;
            // With no ad loaded, starting the timer opens the ad-unavailable dialog instead.
            Run(scene, "click m_MenuButtons[0]/menuButton", "click startTimerButton");
            Assert.True(Find<AdUnavailablePopupDialogView>("unavaliblePopupDialog").isOpen);

            data.adModel.adLoaded = true;
            Run(scene, "click unavaliblePopupDialog/okButton", "click startTimerButton", "wait 1", "click yesButton", "wait 1", "click claimButton", "wait 1");

            // After the ad is watched and its reward claimed, the boost has run for under a minute
            // of its full duration.
            Assert.True(data.idleAbilityModel.bonusTimeRemaining > data.idleAbilityModel.bonusDuration - TimeSpan.FromMinutes(1));
            Assert.Contains("IdleAbilityView/timerText: 3:59:", ScreenOf(scene));
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void IdleEarningsUnderOneCoinShowNoPopupAfterAPause()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            Run(scene, "pause", "wait 1", "resume");

            Assert.True(data.idleFarmModel.timeSpentIdle >= 1d);
            // One second of idle time earns less than one coin, so no popup opens and the gold
            // stays at 0.
            Assert.True(data.idleFarmModel.IdleCurrencyAccumulated < 1d);
            Assert.DoesNotContain("IdleGoldPopupView", ScreenOf(scene));
            Assert.Equal(0d, data.currencyModel.softCurrency);
        }

        /// <summary>
        /// Lets play time pass until the satyr is up, then taps it.
        /// </summary>
        private static void TapTheSatyr(GameScene scene)
        {
            RiftModel rift = scene.dataContainer.riftModel;
            // Waits in one-second steps, 130 at most, until the satyr shows up, then taps it.
            for (int i = 0; i < 130 && !rift.isSatyrActive; i++)
            {
                Run(scene, "wait 1");
            }
            Assert.True(rift.isSatyrActive);
            Run(scene, "click onTriggerDelegate");
        }

        [Fact]
        public void ATappedSatyrGivesItsGoldWhenNoAdIsOffered()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            // With no ad offer, tapping the satyr pays out its gold reward directly.
            data.riftData.adOfferChance = 0f;

            TapTheSatyr(scene);
            Run(scene, "wait 3");

            Assert.Equal(data.riftModel.softCurrencyReward, data.currencyModel.softCurrency, 6);
            Assert.Equal(1d, data.statTrackingModel[StatTrackingData.EStatType.SatyrGiftsCollected]);
        }

        [Fact]
        public void ASatyrsAdOfferIsWatchedAndClaimedOrDeclined()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            data.riftData.adOfferChance = 1f;
            TapTheSatyr(scene);
            Run(scene, "wait 1");
            Assert.True(data.riftModel.adActive);
            Assert.Contains("noButton", ScreenOf(scene));

            Run(scene, "click yesButton", "wait 1", "click claimButton", "wait 3");

            Assert.False(data.riftModel.adActive);
            Assert.Equal(1d, data.statTrackingModel[StatTrackingData.EStatType.SatyrGiftsCollected]);
            // The ad's reward can be gold, gems or a consumable, so any one of the three counts.
            Assert.True(data.currencyModel.softCurrency > 0d || data.currencyModel.hardCurrency > 0 || data.inventoryModel.GetConsumableInSlot(0) != null);

            TapTheSatyr(scene);
            Run(scene, "wait 1", "click noButton", "wait 3");
            Assert.False(data.riftModel.adActive);
            // Declining the second offer collects nothing, so the gift count stays at 1.
            Assert.Equal(1d, data.statTrackingModel[StatTrackingData.EStatType.SatyrGiftsCollected]);
        }

        [Fact]
        public void InterstitialsWaitTheirIntervalAndAPremiumPurchaseStopsThem()
        {
            GameScene scene = StartGame();
            InterstitialAdModel ads = scene.dataContainer.interstitialAdModel;
            int shown = 0;
            // The show event counts each ad shown and completes it at once.
            ads.adShowEvent = done => { shown++; done(); };
            ads.adLoaded = true;
            ads.DisplayAd(() => { });
            // Right after the start, the interval between ads has not passed, so nothing is shown.
            Assert.Equal(0, shown);

            Run(scene, "wait " + (scene.dataContainer.adIntData.secondsBetweenAds + 1));
            ads.DisplayAd(() => { });
            ads.adLoaded = true;
            ads.DisplayAd(() => { });
            // Of the two calls made after the interval, only one shows an ad, even with adLoaded
            // set true again before the second.
            Assert.Equal(1, shown);

            Run(scene, "wait " + (scene.dataContainer.adIntData.secondsBetweenAds + 1));
            ads.premiumPurchaseMade = true;
            ads.DisplayAd(() => { });
            // Once a premium purchase is made, no ad is shown even after another full interval.
            Assert.Equal(1, shown);
        }
    }
}
