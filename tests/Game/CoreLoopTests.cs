/*
 * Plays the game's core loop in-process: each test starts a fresh GameScene, drives it with typed
 * commands ("tap", "tap N", "wait S", "click path"), and reads results from three places. These
 * are the scene's DataContainer, the screen text returned by ScreenOf (lines of "view/path:
 * text"), and components located with Find. Some tests set model fields directly, such as stage,
 * one-tap kills or song tags, to reach a state quickly, then let "wait" advance time so the views
 * react. Most tests end by checking that UnityHost recorded no exceptions during the run.
 */
using System;
using System.Linq;
using Gameplay.Views;
using Start;
using UI.Models;
using UI.Views;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The core loop through the start program's scene (GameScene): taps, enemies, gold, bosses,
    /// eras, and the audio and camera that follow them.
    /// </summary>
    public class CoreLoopTests : GameTestBase
    {
        /// <summary>
        /// xUnit constructs the class once per test, so every test starts from its own freshly
        /// started scene.
        /// </summary>
        private readonly GameScene m_Scene;

        public CoreLoopTests()
        {
            m_Scene = StartGame();
        }

        private DataContainer data { get { return m_Scene.dataContainer; } }

        /// <summary>
        /// Taps until the stage's boss fight is on.
        /// </summary>
        private void TapToBoss()
        {
            // The cap of 200 taps keeps a boss that never appears from looping forever; the
            // assertion after the loop reports that case as a failure.
            for (int i = 0; i < 200 && !data.gameplayModel.isBossFight; i++)
            {
                m_Scene.Command("tap", Console.Out);
            }
            Assert.True(data.gameplayModel.isBossFight);
        }

        private AudioSource SourceOf(string clipName)
        {
            // Inactive children are included, and the source is matched by its clip's name. Null
            // means no source has that clip yet, which the music test uses to show a bandmate is
            // not playing.
            return Find<AudioView>().GetComponentsInChildren<AudioSource>(true).FirstOrDefault(source => source.clip != null && source.clip.name == clipName);
        }

        [Fact]
        public void TapsKillEnemiesWhoseCoinsAreCollectedAndTheStageAdvances()
        {
            double health = data.enemyModel.enemyHealth;

            m_Scene.Command("tap", Console.Out);

            // A tap that crits bumps the critical-strum counter, so the counter tells which damage
            // value to expect from this first tap.
            bool crit = data.statTrackingModel[Data.StatTrackingData.EStatType.TotalCriticalStrums] > 0;
            double damage = crit ? data.heroModel.tapDamage * data.heroModel.criticalDamage : data.heroModel.tapDamage;
            // A critical tap can kill the first enemy: the next one comes at full health.
            Assert.Equal(health > damage ? health - damage : data.enemyModel.enemyMaxHealth, data.enemyModel.enemyHealth);
            Assert.True(Find<StringParticleAnimator>().GetNumParticles() > 0);
            // Taps while still on stage 1 or in a boss fight, with a cap of 300, so the loop ends
            // once stage 2 is reached with no boss fight on.
            for (int i = 0; i < 300 && (data.progressionModel.stageProgression == 1 || data.gameplayModel.isBossFight); i++)
            {
                m_Scene.Command("tap", Console.Out);
            }
            // The wait lets the dropped coins fly and be collected before the gold and its
            // on-screen text are checked.
            m_Scene.Command("wait 3", Console.Out);
            Assert.True(data.currencyModel.softCurrency > 0);
            Assert.Contains("GameplayView/softCurrencyText: " + NumberStringGenerator.GetString(data.currencyModel.softCurrency), ScreenOf(m_Scene));
            Assert.Contains("GameplayView/stageText: Gig 2", ScreenOf(m_Scene));
            // The kill counter starts again at 0 out of 5 on the new gig.
            Assert.Contains("GameplayView/battleProgressText: 0/5", ScreenOf(m_Scene));
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void TheBossSceneRunsWithTheBossFightAndABossBeatenInTimeMovesOn()
        {
            BossSceneView boss = Find<BossSceneView>();
            // One tap short of the stage's enemy count: the boss is not due yet, and a null last
            // state shows no stage animation has played.
            m_Scene.Command("tap " + (data.formulaData.m_BaseEnemiesPerStage - 1), Console.Out);
            Assert.Null(boss.stageAnimator.lastState);
            TapToBoss();

            Assert.Equal(EGameplayState.MiniBoss, data.gameplayModel.currentState);
            // The boss's health is stage 1's enemy health times the boss multiplier, rounded up.
            // Example: 10 × 2.5 = 25, and 10.2 × 2.5 = 25.5 becomes 26.
            Assert.Equal(Math.Ceiling(data.formulaData.CalculateEnemyHealth(1) * data.formulaData.m_BossHealthMultiplier), data.enemyModel.enemyMaxHealth);
            Assert.Equal("IntroAnimation", boss.stageAnimator.lastState);
            Assert.Contains("bossTimerText: 30", ScreenOf(m_Scene));
            // The intro clip's events bring the boss, hero and flare layers in and hide the full scene.
            m_Scene.Command("wait 1", Console.Out);
            Assert.True(boss.bossAnimator.gameObject.activeSelf && boss.heroAnimator.gameObject.activeSelf && boss.flareAnimator.gameObject.activeSelf);
            Assert.False(boss.fullSceneGameObjects.activeSelf);

            // Taps until the boss fight ends, with a cap of 100 taps.
            for (int i = 0; i < 100 && data.gameplayModel.isBossFight; i++)
            {
                m_Scene.Command("tap", Console.Out);
            }

            Assert.Equal(2, data.progressionModel.stageProgression);
            Assert.Equal("Outtro", boss.stageAnimator.lastState);
            // The 1.1-second wait covers the Outtro clip, after which the boss layers are hidden
            // and the full scene is back.
            m_Scene.Command("wait 1.1", Console.Out);
            Assert.False(boss.stageAnimator.gameObject.activeSelf);
            Assert.False(boss.bossAnimator.gameObject.activeSelf);
            Assert.True(boss.fullSceneGameObjects.activeSelf);
            Assert.Equal(EGameplayState.Progression, data.gameplayModel.currentState);
            // The exception list is joined into the failure message so any recorded errors show up
            // in the report.
            Assert.True(UnityHost.exceptions.Count == 0, string.Join("\n", UnityHost.exceptions));
        }

        [Fact]
        public void ABossNotBeatenInTimeGoesBackAndTheFailBossPopupFollows()
        {
            // The hero upgrade's onboarding step done first, as a new player would.
            TapToBoss();
            m_Scene.Command("click m_MenuButtons[0]/menuButton", Console.Out);
            m_Scene.Command("click heroItemView/upgradeButton", Console.Out);
            m_Scene.Command("click closeBtn", Console.Out);

            // Waits one second past the boss's time limit so the timer runs out before the checks.
            m_Scene.Command("wait " + (data.enemyModel.bossTimeLimit + 1), Console.Out);

            Assert.Equal(EGameplayState.Grind, data.gameplayModel.currentState);
            Assert.Equal(1, data.progressionModel.stageProgression);
            // Back on the grind, the enemy has stage 1's normal health and no boss multiplier.
            Assert.Equal(data.formulaData.CalculateEnemyHealth(1), data.enemyModel.enemyMaxHealth);
            Assert.DoesNotContain("bossTimerText", ScreenOf(m_Scene));
            m_Scene.Command("click levelUpButton", Console.Out);
            m_Scene.Command("wait 1", Console.Out);
            Assert.Contains("OnboardingView/tutorialPopupView/titleText", ScreenOf(m_Scene));
            m_Scene.Command("click continueButton", Console.Out);
            // Command returns whether the click landed, so true means the fight-boss button was
            // there and the boss fight started again.
            Assert.True(m_Scene.Command("click fightBossButton", Console.Out));
            Assert.Equal(EGameplayState.MiniBoss, data.gameplayModel.currentState);

            // A boss left ends its scene the same way: back to the grind with the full scene shown.
            Run(m_Scene, "wait 1", "click leaveBossButton", "wait 1.1");
            Assert.Equal(EGameplayState.Grind, data.gameplayModel.currentState);
            Assert.False(Find<BossSceneView>().stageAnimator.gameObject.activeSelf);
            Assert.True(Find<BossSceneView>().fullSceneGameObjects.activeSelf);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void BeatingTheEraBossPlaysTheEraTransitionWithTheTransportOfThePerksBought()
        {
            EraTransistionView view = Find<EraTransistionView>();
            // Buys the first transport-changing perk so the transition shows transport sprite 1
            // instead of the default.
            data.perkModelList.First(perk => perk.perkData == view.transportationChangingPerks[0]).LevelUp(false);
            // Stage 5 with one-tap kills makes the boss reached by TapToBoss the era's main boss,
            // and a single tap beats it.
            data.progressionModel.stageProgression = 5;
            data.enemyModel.oneTapKill = true;

            TapToBoss();
            Assert.Equal(EGameplayState.MainBoss, data.gameplayModel.currentState);
            m_Scene.Command("tap", Console.Out);

            Assert.Equal(1, data.progressionModel.eraProgression);
            Assert.Equal(6, data.progressionModel.stageProgression);
            Assert.Contains("EraTransistionView/eraText: ", ScreenOf(m_Scene));
            Assert.Same(view.transportationSprites[1], view.transportationImage.overrideSprite);
            // After secondsToShow the transition view turns itself off.
            m_Scene.Command("wait " + view.secondsToShow, Console.Out);
            Assert.False(view.gameObject.activeSelf);
        }

        [Fact]
        public void TheMusicAndCameraFollowTapsAndHiredBandmates()
        {
            m_Scene.Command("wait 2", Console.Out);
            // Before any tap the song is playing but silent; three taps raise its volume.
            Assert.Equal(0f, SourceOf("Song").volume);
            m_Scene.Command("tap 3", Console.Out);
            Assert.True(SourceOf("Song").volume > 0f);
            Assert.Null(SourceOf("Band0"));

            // Adds exactly the first bandmate's hiring cost, so the hire button in the sidekick
            // menu can be clicked.
            data.currencyModel.AddSoftCurrency(data.sidekickModelList[0].nextLevelCost);
            m_Scene.Command("click m_MenuButtons[1]/menuButton", Console.Out);
            Assert.True(m_Scene.Command("click activeContent/lvlUpBtn", Console.Out));
            m_Scene.Command("wait 2", Console.Out);

            Assert.NotNull(SourceOf("Band0"));
            // Once the bandmate is hired, the camera's size is the one set for that bandmate's
            // camera position.
            Assert.Equal(data.cameraData.GetCameraSize(data.sidekickDataList[0].cameraPosition), Find<Camera>().orthographicSize);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void ASidekickNoteTakesTheFirstTagBeforeItAndTheLastTagPastIt()
        {
            AudioView audio = Find<AudioView>();
            AudioSource song = SourceOf("Song");
            AudioSource note = SourceOf(audio.sidekickClips[0].name);
            // Two pitch tags are set: 2 from second 1 on, and 5 from second 2 on.
            audio.m_SongData[audio.currentSong].tags = new[] { new Data.SongData.Tag { seconds = 1, pitchChange = 2 }, new Data.SongData.Tag { seconds = 2, pitchChange = 5 } };
            m_Scene.Command("wait 3", Console.Out);

            song.time = 0.5f;
            audio.SidekickStrum(0);
            // At 0.5 s, before the first tag, the note uses the first tag's value of 2: 1.05946² ≈
            // 1.1225, checked to four decimal places.
            Assert.Equal(Mathf.Pow(1.05946f, 2), note.pitch, 4);
            song.time = 2.5f;
            audio.SidekickStrum(0);
            // At 2.5 s, past the last tag, the note uses that tag's value of 5: 1.05946⁵ ≈ 1.3348.
            Assert.Equal(Mathf.Pow(1.05946f, 5), note.pitch, 4);
        }

        [Fact]
        public void CoinsFlyToTheirOwnCounterAndLeaveWithTheirManager()
        {
            CollectableManagerView coins = Find<CollectableManagerView>();
            GameplayView gameplay = Find<GameplayView>();
            // The two counters are moved apart, x 1 for gems and x −1 for gold, so each coin's x
            // shows which counter it is flying to.
            gameplay.hardCurrencyText.transform.position = new Vector3(1, 2, 0);
            gameplay.softCurrencyText.transform.position = new Vector3(-1, 2, 0);
            coins.SpawnCurrency(ECurrencyType.Soft, 1, 1);
            coins.SpawnCurrency(ECurrencyType.Hard, 1, 1);
            CurrencyCollectable[] flying = coins.spawnPoint.GetComponentsInChildren<CurrencyCollectable>();
            m_Scene.Command("wait 0.5", Console.Out);
            Assert.Equal(-1f, flying.Single(c => c.ctype == ECurrencyType.Soft).transform.position.x, 3);
            Assert.Equal(1f, flying.Single(c => c.ctype == ECurrencyType.Hard).transform.position.x, 3);

            int pooled = coins.spawnPoint.childCount;
            // Turning the manager off and on again must not add children under the spawn point or
            // lose any.
            coins.enabled = false;
            coins.enabled = true;
            m_Scene.Command("wait 0.1", Console.Out);
            Assert.Equal(pooled, coins.spawnPoint.childCount);
        }

        [Fact]
        public void DamageNumbersSpawnCloseAroundTheirSpot()
        {
            StringParticleManager particles = Find<StringParticleManager>();
            for (int i = 0; i < 10; i++)
            {
                particles.FireDamageParticle(5, false);
            }
            // One frame lets the particle manager build its mesh from the ten particles.
            UnityHost.RunFrames(1);

            // The same text ten times: each quad's first corner differs only by its particle's spread.
            Vector3[] corners = particles.GetComponent<CanvasRenderer>().GetMesh().vertices.Where((v, i) => i % 4 == 0).ToArray();
            Assert.Equal(10, corners.Length);
            // All ten first corners lie within one unit of each other on both axes.
            Assert.True(corners.Max(c => c.x) - corners.Min(c => c.x) < 1 && corners.Max(c => c.y) - corners.Min(c => c.y) < 1);
        }

        [Fact]
        public void WithoutANetworkTheRatingStepLeavesTheTutorialToLaterSteps()
        {
            // The hero upgrade step gives way while the gold is gone, then comes back with it.
            Run(m_Scene, "tap 3", "wait 3");
            // Network unreachable, with stage 76 set, and the gold then taken away and given back
            // half a second apart.
            Application.internetReachability = NetworkReachability.NotReachable;
            data.progressionModel.stageProgression = 76;
            data.currencyModel.SubtractSoftCurrency(data.currencyModel.softCurrency);
            Run(m_Scene, "wait 0.5");
            data.currencyModel.AddSoftCurrency(100);
            Run(m_Scene, "wait 0.5");
            // With the gold back, the onboarding's current step is the hero upgrade.
            Assert.Equal("UpgradeMainHeroSequence", data.onboardingModel.currentSequence?.GetType().Name);
        }

        [Fact]
        public void EnemyHealthGrowsByStageAndTapDamageByHeroLevel()
        {
            FormulaData formula = data.formulaData;
            // Stage 3 means two growth steps above base health. Example: base 10 at 10% gives 10 ×
            // 1.1 × 1.1 = 12.1, which rounds up to 13.
            data.progressionModel.stageProgression = 3;
            data.gameplayModel.SetGameplayState(EGameplayState.Progression);
            data.heroModel.AddBonusLevels(1);

            double growth = 1d + formula.m_EnemyHealthGrowthRate.m_PercentPerLevel / 100d;
            Assert.Equal(Math.Ceiling(formula.m_BaseEnemyHealth * growth * growth), data.enemyModel.enemyMaxHealth);
            // One bonus level brings the hero to level 2, which doubles the base tap damage.
            Assert.Equal(formula.m_HeroBaseTapDamage * 2, data.heroModel.tapDamage);
        }

        [Fact]
        public void TheEraAfterTheLastWrapsBackToTheFirst()
        {
            // Setting the era one past the last index wraps it to era 0, and the transition view
            // opens.
            data.progressionModel.SetEra(data.eraDataList.Count);
            m_Scene.Command("wait 1", Console.Out);

            Assert.Equal(0, data.progressionModel.eraProgression);
            Assert.True(Find<EraTransistionView>().gameObject.activeSelf);
        }
    }
}
