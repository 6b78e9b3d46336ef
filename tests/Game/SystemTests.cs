/*
 * Drives the game end to end through typed commands and checks the screen text each command batch
 * returns, the data models behind it and the host's recorded side effects (opened addresses, quit
 * requests, platform calls, exceptions). Each test starts a fresh game from the shared base and
 * then steps through the options, reset, notification, onboarding, menu, permission, timed-save
 * and debug-menu flows. The order of commands matters inside a test: each batch acts on whatever
 * view the previous batch left open. Some tests start a second game to prove that what the first
 * one saved or wiped carries over.
 */
using System;
using System.Linq;
using Start;
using UI.Models.OnboardingSequences;
using UI.Views;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Options, notifications, onboarding, menus, saving and the debug menu, run through the start
    /// program's own scene code (GameScene) with typed commands, on a fresh save folder.
    /// </summary>
    public class SystemTests : GameTestBase
    {
        [Fact]
        public void TheOptionsMenuTogglesNotificationsUploadsAndShowsTheCredits()
        {
            // Toggling notifications must change both the visible label and the saved option flag,
            // so the test checks both.
            GameScene scene = StartGame();

            string screen = Run(scene, "click optionsButton", "click notificationButton");
            Assert.Contains("OptionsMenuView/notificationText: Notifications off", screen);
            Assert.False(scene.dataContainer.optionsModel.notificationsEnabled);

            // The upload shows a popup whose okButton replaces the options buttons;
            // notificationButton comes back only once the popup and then the credits are closed.
            screen = Run(scene, "click uploadToCloudButton");
            Assert.DoesNotContain("notificationButton", screen);
            Assert.Contains("okButton", screen);
            // The six-second wait lets the credits view come up before its lines are looked for.
            screen = Run(scene, "click okButton", "click creditsButton", "wait 6");
            Assert.Contains("CreditsView/creditLines", screen);
            Assert.Contains("notificationButton", Run(scene, "click creditsCloseButton"));

            // The volumes follow their sliders into the saved options; the links open their addresses.
            Run(scene, "slide guitarVolumeSlider 0.25", "slide bandmateVolumeSlider 0.5", "slide sidekickVolumeSlider 0.75", "click privacyButton", "click contactUsButton");
            // Each slider maps to its own field, so the distinct values 0.25, 0.5 and 0.75 also
            // prove that no two sliders share one.
            UI.Models.OptionsModel options = scene.dataContainer.optionsModel;
            Assert.Equal((0.25f, 0.5f, 0.75f), (options.guitarVolume, options.bandVolume, options.sidekickVolume));
            // The privacy and contact links each record one non-empty address, so exactly 2 counts
            // both clicks and rejects blank ones.
            Assert.Equal(2, UnityHost.openedUrls.Count(url => url.Length > 0));

            // Signed out here, the player stays signed out when the game comes back.
            Assert.Contains("gameServicesConnectButton", Run(scene, "click gameServicesDisonnectButton", "pause", "resume"));
            // Exceptions thrown anywhere in the game are collected by the host rather than failing
            // the test, so every flow has to check that list itself.
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void ResetSavesAsksTwiceThenWipesTheSaveAndQuits()
        {
            GameScene scene = StartGame();
            // Tapping and then pausing and resuming makes the game save some gold first, so the
            // wipe has something to remove.
            Run(scene, "tap 20", "pause", "resume", "click optionsButton", "click resetSaveButton", "click yesButton");
            // After the first confirmation the game has only asked again and has not yet requested
            // a quit.
            Assert.False(UnityHost.quitRequested);

            Run(scene, "click okButton");

            Assert.True(UnityHost.quitRequested);
            // The second game reads whatever the wipe left on disk; if any gold survives, the
            // failure message reads "gold kept".
            Assert.Null(StartGame().dataContainer.currencyModel.softCurrency > 0 ? "gold kept" : null);
        }

        [Fact]
        public void PausingSchedulesRemindersResumingCancelsThemAndAPayloadReachesTheModel()
        {
            // Push registration starts at 0 and only the claimed ad reward below should raise it
            // to 1.
            GameScene scene = StartGame(true);
            // A claimed ad reward registers the game for push: the satyr's ad offer, watched and claimed.
            scene.dataContainer.riftData.adOfferChance = 1f;
            // An offer chance of 1 makes the offer certain, but it still takes waiting; the loop
            // allows up to 130 one-second steps before giving up.
            for (int i = 0; i < 130 && !scene.dataContainer.riftModel.isSatyrActive; i++)
            {
                Run(scene, "wait 1");
            }
            Assert.Equal(0, MSDK.Notification_IsRegisteredForPush());
            // Between the offer being triggered, accepted and claimed, each one-second wait gives
            // the next view time to open.
            Run(scene, "click onTriggerDelegate", "wait 1", "click yesButton", "wait 1", "click claimButton", "wait 3");
            Assert.Equal(1, MSDK.Notification_IsRegisteredForPush());
            // The currency raises pay for the hero level-up bought from the first menu button.
            Run(scene, "click debugMenuButton", "click increaseSCButton", "click increaseSCButton", "click increaseSCButton", "click increaseSCButton",
                "click backButton", "click m_MenuButtons[1]/menuButton", "click lvlUpBtn");
            // These stat values stand in for a player who has done an encore and reached the
            // tournament's first gig; the "New Tournament" reminder below is looked for only after
            // they are set.
            scene.dataContainer.statTrackingModel[Data.StatTrackingData.EStatType.Encores] = 1;
            scene.dataContainer.statTrackingModel[Data.StatTrackingData.EStatType.HighestGigReached] = scene.dataContainer.tournamentData.minGigToStart;
            Run(scene, "pause");
            // The scheduled text must have its localisation and count placeholders filled, so
            // neither "$[" nor "{X}" may remain in the body.
            Assert.Contains(MSDK.StandIn_LocalNotifications(), n => n.scheduled && n.keyValues["type"] == "Gold" && !n.body.Contains("$[") && !n.body.Contains("{X}"));
            Assert.Contains(MSDK.StandIn_LocalNotifications(), n => n.scheduled && n.keyValues["type"] == "New Tournament");

            Run(scene, "resume");
            // Resuming cancels every reminder that pausing scheduled, leaving the list empty.
            Assert.Empty(MSDK.StandIn_LocalNotifications());

            // A delivered payload's custom type is handed to the notification model unchanged,
            // here "Gold".
            Assert.True(MSDK.StandIn_DeliverNotification("[{\"custom\":{\"type\":\"Gold\"}}]"));
            Assert.True(scene.dataContainer.notificationModel.callbackDetected);
            Assert.Equal("Gold", scene.dataContainer.notificationModel.callbackMessage);
        }

        [Fact]
        public void NotificationsOffSchedulesNothing()
        {
            GameScene scene = StartGame();
            // Registering for push by hand means that only the option that was turned off can keep
            // reminders from being scheduled at pause.
            MSDK.Notification_RegisterForPush();
            Run(scene, "tap 20", "click optionsButton", "click notificationButton", "pause");
            Assert.DoesNotContain(MSDK.StandIn_LocalNotifications(), n => n.scheduled);
        }

        /// <summary>
        /// The tutorial queues in the order a player meets them: each row drives a sequence's trigger
        /// on the models, the sequence takes the screen, the row's completion and its popup's button
        /// end it, saved as complete (the next run starts none, nor shows the start tapping prompt); the
        /// idle gold step repeats, never saved.
        /// </summary>
        [Fact]
        public void EachOnboardingSequenceStartsOnItsConditionAndCompletes()
        {
            GameScene scene = StartGame();
            // A new save opens on the tap prompt; the first row of the table ends it.
            Assert.Contains("startTappingObject: Tap to rock!", Run(scene));
            DataContainer d = scene.dataContainer;
            const string k_Continue = "tutorialPopupView/continueButton";
            // Each row is the sequence's type name, an optional trigger run on the models, an
            // optional popup button to click, an optional completion action and an optional
            // follow-up run after the popup closes.
            var rows = new (string sequence, Action trigger, string popup, Action complete, Action after)[]
            {
                ("StartTappingOnboardingSequence", null, null, () => Assert.DoesNotContain("startTappingObject", Run(scene, "tap 3")), null),
                ("UpgradeMainHeroSequence", () => d.currencyModel.AddSoftCurrency(1e12), null, d.heroModel.LevelUp, null),
                ("QuickBuyMainHeroSequence", null, null, d.quickBuyHeroModel.SendButtonClickedEvent, null),
                ("PurchaseSidekickSequence", null, k_Continue, () => d.sidekickModelList[0].LevelUp(), null),
                ("QuickBuySidekickSequence", null, null, d.quickBuySidekickModel.SendButtonClickedEvent, null),
                ("PurchasePlayerSkillSequence", () => d.heroModel.AddBonusLevels(d.skillModelList[0].unlockLevel), null, d.skillModelList[0].LevelUp, null),
                ("FirstEncoreSequence", () => d.progressionModel.stageProgression = d.formulaData.m_PrestigeOnboardingLevel, k_Continue,
                    () => { d.rewindMenuModel.RewindModels(); d.currencyModel.AddSoftCurrency(1e12); },
                    () => d.perkModelList.Find(perk => perk.perkData == d.perkTiers[0].m_Perks[0]).LevelUp(false)),
                ("BonusMultiplierSequence", () => d.adModel.adLoaded = true, null, () => Run(scene, "click m_MenuButtons[0]/menuButton", "click startTimerButton", "wait 1", "click noButton"), null),
                ("FailBossSequence", d.progressionModel.BossTimerExpired, k_Continue, null, null),
                ("SidekickBurnoutSequence", () => d.sidekickModelList[0].StartBurnout(60f), k_Continue, null, null),
                ("ConsumablesSequence", () => d.inventoryModel.AddConsumable(d.consumableData[0], false), k_Continue, null, null),
                ("MaxInventorySequence", () => Enumerable.Range(0, d.inventoryModel.maxSlots).ToList().ForEach(i => d.inventoryModel.AddConsumable(d.consumableData[0], false)), k_Continue, null, null),
                ("RateGameSequence", () => d.progressionModel.stageProgression = 76, "confirmButton", null, null),
                ("IdleGoldSequence", d.idleFarmModel.SendGoldAwardedEvent, "noButton", null, null),
            };
            // The rows run in order, each on the state the previous row left behind, so reordering
            // them changes which condition is met first.
            foreach (var row in rows)
            {
                row.trigger?.Invoke();
                Run(scene, "wait 0.5");
                OnboardingSequence current = d.onboardingModel.currentSequence;
                // A null current sequence yields a null name, so a row whose trigger fails shows
                // its expected name against null.
                Assert.Equal(row.sequence, current?.GetType().Name);
                row.complete?.Invoke();
                // An empty string is passed as a command when the row has no popup, keeping the
                // waits evenly spaced.
                Run(scene, "wait 0.5", row.popup == null ? "" : "click " + row.popup, "wait 0.5");
                row.after?.Invoke();
                Run(scene, "wait 0.5");
                // The row's name is kept in both tuples so a failure message says which row
                // failed; the sequence must have left the screen and, except for idle gold, be
                // saved as complete.
                Assert.Equal((row.sequence, false, row.sequence != "IdleGoldSequence"), (row.sequence, current == d.onboardingModel.currentSequence, current.isComplete));
            }
            Assert.Empty(UnityHost.exceptions);
            // Quitting through the scene's own command writes the save that the next start then
            // reads.
            scene.Command("quit", Console.Out);
            GameScene next = StartGame();
            Assert.Null(next.dataContainer.onboardingModel.currentSequence);
            Assert.DoesNotContain("startTappingObject", Run(next));
        }

        [Fact]
        public void AMenuButtonOpensItsMenuAndEscapeClosesIt()
        {
            GameScene scene = StartGame();
            // The first menu button opens the hero menu, and escape then removes every
            // HeroMenuView element from the screen.
            Assert.Contains("HeroMenuView/heroItemView", Run(scene, "click m_MenuButtons[0]/menuButton"));
            Assert.DoesNotContain("HeroMenuView/", Run(scene, "key escape"));
            // With no menu open the back key does nothing: the game neither quits nor asks to.
            Assert.True(scene.Command("key escape", Console.Out));
        }

        [Fact]
        public void NotifiedPayloadsOpenTheUpdatePopupTheShopAndTheIdleAbilityOffer()
        {
            GameScene scene = StartGame();
            // The notify command feeds a payload as if a notification had arrived; an "update"
            // type opens a popup whose button opens an address and closes it.
            Assert.Contains("updateButton", Run(scene, "notify [{\"custom\":{\"type\":\"update\"}}]"));
            Assert.DoesNotContain("updateButton", Run(scene, "click updateButton"));
            Assert.Contains(UnityHost.openedUrls, url => url.Contains("play.google.com"));

            Assert.Contains("restorePurchaseButton", Run(scene, "notify [{\"custom\":{\"type\":\"shop\"}}]"));

            // The idle ability offer needs an ad ready before its query view will show.
            scene.dataContainer.adModel.adLoaded = true;
            Assert.Contains("queryView/contextText", Run(scene, "notify [{\"custom\":{\"type\":\"Idle Ability\"}}]"));
        }

        [Fact]
        public void AGrantedPermissionGoesOnToTheLoadingScreen()
        {
            GameScene scene = NewGame(false, true);
            // The first okButton leads to the permission prompt, where allowButton and denyButton
            // are shown.
            Assert.Contains("allowButton", Run(scene, "click okButton"));

            // Granting goes on to the loading screen, marked by its privacy policy button, and
            // makes a grantPermission call into the platform.
            Assert.Contains("privacyPolicyButton", Run(scene, "click allowButton"));
            Assert.Contains(UnityHost.javaCalls, call => call.Contains("grantPermission"));
        }

        [Fact]
        public void ARefusedPermissionOffersRetryOrExit()
        {
            GameScene scene = NewGame(false, true);
            Assert.Contains("retryButton", Run(scene, "click okButton", "click denyButton"));
            // A second refusal's retry asks once more, not once per refusal.
            Run(scene, "click retryButton", "click denyButton", "click retryButton", "click denyButton");
            // The first request and two retries make three grantPermission calls, one for each
            // time the prompt is shown.
            Assert.Equal(3, UnityHost.javaCalls.Count(call => call.Contains("grantPermission")));

            Assert.False(scene.Command("click exitButton", Console.Out));
            // Leaving from the refusal screen never reaches the loading screen.
            Assert.DoesNotContain(UnityHost.Roots(), root => root.name == "LoadingScreen");
        }

        [Fact]
        public void ADeniedPermissionRequestShowsTheCloseApplicationPopup()
        {
            GameScene scene = NewGame(false, true);
            // The platform's denial arrives as a message to the AndroidPermissionGranter object,
            // the same route the native side would take.
            UnityHost.SendMessage("AndroidPermissionGranter", "PermissionRequestDeniedCallback", "PERMISSION_DENIED");
            Assert.Contains("m_CloseApplicationView/okButton", Run(scene, "wait 0.1"));

            // The close-application popup's ok ends the game, so Command returns false.
            Assert.False(scene.Command("click m_CloseApplicationView/okButton", Console.Out));
        }

        [Fact]
        public void TheTimedSaveIsResumedByTheNextRunWithoutAQuit()
        {
            GameScene first = StartGame();
            // Sixty-one seconds of waiting passes the timed save without any quit, and the
            // notification option changed before it has to be in that save too.
            Run(first, "tap 20", "click optionsButton", "click notificationButton", "key escape", "wait 61");
            double gold = first.dataContainer.currencyModel.softCurrency;

            GameScene second = StartGame();

            Assert.Equal(gold, second.dataContainer.currencyModel.softCurrency);
            Assert.False(second.dataContainer.optionsModel.notificationsEnabled);
        }

        [Fact]
        public void TheDebugMenuRaisesAndLowersCurrenciesEventPointsAndStage()
        {
            GameScene scene = StartGame(true);
            Run(scene, "click debugMenuButton", "click increaseSCButton", "click increaseSCButton", "click increaseHCButton",
                "click increaseEventPointsButton", "click increaseStageButton", "click increaseStageButton", "click decreaseStageButton");

            // From an empty save, two soft-currency raises reach 10 and one hard-currency raise
            // and one event-point raise each reach 1; two stage raises and one lowering leave
            // stage 2.
            Assert.Equal(10, scene.dataContainer.currencyModel.softCurrency);
            Assert.Equal(1, scene.dataContainer.currencyModel.hardCurrency);
            Assert.Equal(1, scene.dataContainer.currencyModel.eventPoints);
            Assert.Equal(2, scene.dataContainer.progressionModel.stageProgression);
            // One soft-currency lowering takes 10 back to 1, and the hard currency drops from 1 to
            // 0.
            Assert.Contains("stageText: Gig 2", Run(scene, "click decreaseSCButton", "click decreaseHCButton"));
            Assert.Equal(1, scene.dataContainer.currencyModel.softCurrency);
            Assert.Equal(0, scene.dataContainer.currencyModel.hardCurrency);

            // A resumed save keeps its battle progress, and the menu opens on the current amounts.
            Run(scene, "click backButton", "tap 3", "quit");
            // Battle progress is read after the quit so that the resumed game has to match what
            // was saved.
            int battle = scene.dataContainer.progressionModel.battleProgression;
            scene = StartGame(true);
            Assert.Equal(battle, scene.dataContainer.progressionModel.battleProgression);
            // The debug menu shows the resumed stage, and opening it must not change the battle
            // progress.
            Assert.Contains("DebugMenuView/stageText: 2", Run(scene, "click debugMenuButton"));
            Assert.Equal(battle, scene.dataContainer.progressionModel.battleProgression);
        }
    }
}
