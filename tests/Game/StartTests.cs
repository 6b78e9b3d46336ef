/*
 * Covers first launch, resuming a save and parsing cloud save data. A new game stops at the
 * privacy screen until continue is clicked. A quit writes a save that the next GameScene on the
 * same folder loads without the loading screen. The cloud parser keeps only complete objects.
 */
using System;
using System.Linq;
using BelroLix.Houston.Services;
using Start;
using UI.Views;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The game built and run through the start program's own scene code (GameScene), with typed
    /// commands, on a fresh save folder.
    /// </summary>
    public class StartTests : GameTestBase
    {
        [Fact]
        public void TheGameStartsOnceThePrivacyPolicyIsAccepted()
        {
            GameScene scene = NewGame();
            Assert.NotNull(LoadingScreen.current);
            // Before acceptance only the privacy buttons are shown, and the policy button opens
            // exactly one URL.
            Assert.Equal("buttons: privacyPolicyButton, continueButton", ScreenOf(scene));
            scene.Command("click privacyPolicyButton", Console.Out);
            Assert.NotEmpty(UnityHost.openedUrls.Single());

            // Continue returns true and removes the loading screen, leaving gig 1 with zero
            // currency and one hero.
            Assert.True(scene.Command("click continueButton", Console.Out));

            Assert.Null(LoadingScreen.current);
            DataContainer data = scene.dataContainer;
            string screen = ScreenOf(scene);
            Assert.Contains("GameplayView/stageText: Gig 1", screen);
            Assert.Contains("GameplayView/enemyHealthText: " + data.formulaData.CalculateEnemyHealth(1), screen);
            Assert.Contains("GameplayView/softCurrencyText: 0", screen);
            Assert.Contains("GameplayView/hardCurrencyText: 0", screen);
            Assert.True(UnityHost.Roots().Single(root => root.name == "HeroSpawn").GetComponentsInChildren<HeroView>().Length == 1);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void ASaveWrittenOnQuitIsResumedByTheNextRun()
        {
            GameScene first = StartGame();
            first.Command("tap 20", Console.Out);
            double gold = first.dataContainer.currencyModel.softCurrency;
            int battle = first.dataContainer.progressionModel.battleProgression;
            Assert.True(gold > 0);
            // Quit returns false and writes the save that the second run reads.
            Assert.False(first.Command("quit", Console.Out));

            GameScene second = NewGame();

            Assert.Null(LoadingScreen.current);
            Assert.Equal(gold, second.dataContainer.currencyModel.softCurrency);
            Assert.Equal(battle, second.dataContainer.progressionModel.battleProgression);
            // The gold shown uses NumberStringGenerator's formatting, as the view does.
            Assert.Contains("GameplayView/softCurrencyText: " + NumberStringGenerator.GetString(gold), ScreenOf(second));
        }

        [Fact]
        public void CloudSavesAreReadUpToWhereTheyEnd()
        {
            Assert.Empty(MSDKSaveDataService.ParseSaveObjects(""));
            // The second object has no closing brace, so only the first is returned.
            Assert.Equal(new[] { "{\"a\":1}" }, MSDKSaveDataService.ParseSaveObjects("[{\"a\":1}, {\"b\":2"));
        }
    }
}
