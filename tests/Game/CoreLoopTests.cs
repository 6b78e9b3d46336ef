using System;
using System.IO;
using System.Linq;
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
    public class CoreLoopTests : IDisposable
    {
        private readonly string m_Save = Path.Combine(Path.GetTempPath(), "game_save_" + Guid.NewGuid().ToString("N"));
        private GameScene m_Scene;

        public CoreLoopTests()
        {
            UnityHost.Reset();
            UnityHost.silent = true;
            m_Scene = new GameScene(Program.FindResources(), m_Save);
            m_Scene.Start();
            m_Scene.Command("click continueButton", Console.Out);
        }

        public void Dispose()
        {
            UnityHost.Reset();
            Directory.Delete(m_Save, true);
        }

        private DataContainer Data { get { return m_Scene.dataContainer; } }

        private string Screen { get { return string.Join("\n", m_Scene.Show()); } }

        private T Find<T>() where T : Component
        {
            return UnityHost.Roots().SelectMany(root => root.GetComponentsInChildren<T>(true)).First();
        }

        /// <summary>
        /// Taps until the stage's boss fight is on.
        /// </summary>
        private void TapToBoss()
        {
            for (int i = 0; i < 200 && !Data.gameplayModel.isBossFight; i++)
            {
                m_Scene.Command("tap", Console.Out);
            }
            Assert.True(Data.gameplayModel.isBossFight);
        }

        private AudioSource SourceOf(string clipName)
        {
            return Find<AudioView>().GetComponentsInChildren<AudioSource>(true).FirstOrDefault(source => source.clip != null && source.clip.name == clipName);
        }

        [Fact]
        public void TapsKillEnemiesWhoseCoinsAreCollectedAndTheStageAdvances()
        {
            double health = Data.enemyModel.enemyHealth;

            m_Scene.Command("tap", Console.Out);

            bool crit = Data.statTrackingModel[global::Data.StatTrackingData.EStatType.TotalCriticalStrums] > 0;
            double damage = crit ? Data.heroModel.tapDamage * Data.heroModel.criticalDamage : Data.heroModel.tapDamage;
            Assert.Equal(health - damage, Data.enemyModel.enemyHealth);
            Assert.True(Find<StringParticleAnimator>().GetNumParticles() > 0);
            for (int i = 0; i < 300 && (Data.progressionModel.stageProgression == 1 || Data.gameplayModel.isBossFight); i++)
            {
                m_Scene.Command("tap", Console.Out);
            }
            m_Scene.Command("wait 3", Console.Out);
            Assert.True(Data.currencyModel.softCurrency > 0);
            Assert.Contains("GameplayView/softCurrencyText: " + NumberStringGenerator.GetString(Data.currencyModel.softCurrency), Screen);
            Assert.Contains("GameplayView/stageText: Gig 2", Screen);
            Assert.Contains("GameplayView/battleProgressText: 0/5", Screen);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void TheBossSceneRunsWithTheBossFightAndABossBeatenInTimeMovesOn()
        {
            BossSceneView boss = Find<BossSceneView>();
            m_Scene.Command("tap 12", Console.Out);
            Assert.Null(boss.stageAnimator.lastState);
            TapToBoss();

            Assert.Equal(EGameplayState.MiniBoss, Data.gameplayModel.currentState);
            Assert.Equal(Math.Ceiling(Data.formulaData.CalculateEnemyHealth(1) * Data.formulaData.m_BossHealthMultiplier), Data.enemyModel.enemyMaxHealth);
            Assert.Equal("IntroAnimation", boss.stageAnimator.lastState);
            Assert.Contains("bossTimerText: 30", Screen);
            // The boss scene's clips call these as animation events.
            Find<BossSceneTrigger>().TriggerAnimation(BossSceneView.EBossSceenSequence.BossIntro);
            Find<BossSceneTrigger>().SwapFullScene();
            Assert.False(boss.fullSceneGameObjects.activeSelf);

            for (int i = 0; i < 100 && Data.gameplayModel.isBossFight; i++)
            {
                m_Scene.Command("tap", Console.Out);
            }

            Assert.Equal(2, Data.progressionModel.stageProgression);
            Assert.Equal("Outtro", boss.stageAnimator.lastState);
            Find<BossSceneTrigger>().SwapFullScene();
            Find<BossSceneTrigger>().HideBossScene();
            Assert.False(boss.stageAnimator.gameObject.activeSelf);
            Assert.True(boss.fullSceneGameObjects.activeSelf);
            Assert.Equal(EGameplayState.Progression, Data.gameplayModel.currentState);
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

            m_Scene.Command("wait " + (Data.enemyModel.bossTimeLimit + 1), Console.Out);

            Assert.Equal(EGameplayState.Grind, Data.gameplayModel.currentState);
            Assert.Equal(1, Data.progressionModel.stageProgression);
            Assert.Equal(Data.formulaData.CalculateEnemyHealth(1), Data.enemyModel.enemyMaxHealth);
            Assert.DoesNotContain("bossTimerText", Screen);
            m_Scene.Command("click levelUpButton", Console.Out);
            m_Scene.Command("wait 1", Console.Out);
            Assert.Contains("OnboardingView/tutorialPopupView/titleText", Screen);
            m_Scene.Command("click continueButton", Console.Out);
            Assert.True(m_Scene.Command("click fightBossButton", Console.Out));
            Assert.Equal(EGameplayState.MiniBoss, Data.gameplayModel.currentState);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void BeatingTheEraBossPlaysTheEraTransitionWithTheTransportOfThePerksBought()
        {
            EraTransistionView view = Find<EraTransistionView>();
            Data.perkModelList.First(perk => perk.perkData == view.transportationChangingPerks[0]).LevelUp(false);
            Data.progressionModel.stageProgression = 5;
            Data.enemyModel.oneTapKill = true;

            TapToBoss();
            Assert.Equal(EGameplayState.MainBoss, Data.gameplayModel.currentState);
            m_Scene.Command("tap", Console.Out);

            Assert.Equal(1, Data.progressionModel.eraProgression);
            Assert.Equal(6, Data.progressionModel.stageProgression);
            Assert.Contains("EraTransistionView/eraText: ", Screen);
            Assert.Same(view.transportationSprites[1], view.transportationImage.overrideSprite);
            m_Scene.Command("wait " + view.secondsToShow, Console.Out);
            Assert.False(view.gameObject.activeSelf);
        }

        [Fact]
        public void TheMusicAndCameraFollowTapsAndHiredBandmates()
        {
            m_Scene.Command("wait 2", Console.Out);
            Assert.Equal(0f, SourceOf("Song").volume);
            m_Scene.Command("tap 3", Console.Out);
            Assert.True(SourceOf("Song").volume > 0f);
            Assert.Null(SourceOf("Band0"));

            Data.currencyModel.AddSoftCurrency(Data.sidekickModelList[0].nextLevelCost);
            m_Scene.Command("click m_MenuButtons[1]/menuButton", Console.Out);
            Assert.True(m_Scene.Command("click sidekickItemPrefab(Clone)/lvlUpBtn", Console.Out));
            m_Scene.Command("wait 2", Console.Out);

            Assert.NotNull(SourceOf("Band0"));
            Assert.Equal(Data.cameraData.GetCameraSize(Data.sidekickDataList[0].cameraPosition), Find<Camera>().orthographicSize);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void EnemyHealthGrowsByStageAndTapDamageByHeroLevel()
        {
            FormulaData formula = Data.formulaData;
            Data.progressionModel.stageProgression = 3;
            Data.gameplayModel.SetGameplayState(EGameplayState.Progression);
            Data.heroModel.AddBonusLevels(1);

            double growth = 1d + formula.m_EnemyHealthGrowthRate.m_PercentPerLevel / 100d;
            Assert.Equal(Math.Ceiling(formula.m_BaseEnemyHealth * growth * growth), Data.enemyModel.enemyMaxHealth);
            Assert.Equal(formula.m_HeroBaseTapDamage * 2, Data.heroModel.tapDamage);
        }

        [Fact]
        public void TheEraAfterTheLastWrapsBackToTheFirst()
        {
            Data.progressionModel.SetEra(Data.eraDataList.Count);
            m_Scene.Command("wait 1", Console.Out);

            Assert.Equal(0, Data.progressionModel.eraProgression);
            Assert.True(Find<EraTransistionView>().gameObject.activeSelf);
        }
    }
}
