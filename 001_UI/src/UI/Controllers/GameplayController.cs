using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    /// <summary>
    /// Runs the fight screen: a tap on the stage is the hero's tap on the enemy, the boss buttons
    /// move the gameplay state in and out of the boss fight, and the currencies, stage, enemy
    /// health and boss timer are pushed to the view as the models change.
    /// </summary>
    public class GameplayController
    {
        private GameplayView m_MainView;
        private DataContainer m_DataContainer;

        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
        private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }
        private GameplayModel m_GameplayModel { get { return m_DataContainer.gameplayModel; } }
        private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }

        public GameplayController(DataContainer dataContainer, GameplayView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

            m_MainView.tapTrigger.Init(OnTap);
            m_MainView.fightBossButton.onClick.AddListener(OnFightBoss);
            m_MainView.leaveBossButton.onClick.AddListener(OnLeaveBoss);
            // The boss scene played in reverse ends with this.
            m_MainView.triggerLeaveBoss = OnLeaveBoss;

            m_CurrencyModel.onSoftCurrencyChangedEvent += m_MainView.SetSoftCurrency;
            m_CurrencyModel.onHardCurrencyChangedEvent += m_MainView.SetHardCurrency;
            m_ProgressionModel.onStageChanged += (stage) => { UpdateStage(); };
            m_EnemyModel.onEnemySpawned += OnEnemySpawned;
            m_EnemyModel.onHealthChanged += m_MainView.SetEnemyHealth;
            m_EnemyModel.updateBossTimer += m_MainView.SetBossTimer;
        }

        public void ShowView()
        {
            m_MainView.ShowView();
            UpdateView();
        }

        public void HideView()
        {
            m_MainView.HideView();
        }

        private void UpdateView()
        {
            m_MainView.SetSoftCurrency(m_CurrencyModel.softCurrency);
            m_MainView.SetHardCurrency(m_CurrencyModel.hardCurrency);
            m_MainView.SetEnemyHealth(m_EnemyModel.enemyHealth, m_EnemyModel.enemyMaxHealth);
            UpdateStage();
            UpdateBossState();
        }

        /// <summary>
        /// The hero's tap: its damage, and a crit by chance, go to the enemy.
        /// </summary>
        private void OnTap()
        {
            m_HeroModel.Tap();
        }

        private void OnFightBoss()
        {
            m_GameplayModel.FightBoss();
        }

        private void OnLeaveBoss()
        {
            m_GameplayModel.LeaveBoss();
        }

        /// <summary>
        /// Every fight starts with a spawn, so this is where the stage, the boss buttons and the
        /// full health bar change; a restored enemy shows the health it was saved with.
        /// </summary>
        private void OnEnemySpawned(double maxHealth, bool isBoss, bool isGoldenFleece)
        {
            m_MainView.SetEnemyHealth(m_EnemyModel.enemyHealth, maxHealth);
            if (isBoss)
            {
                m_MainView.SetBossTimer(m_EnemyModel.bossTimeLimit, m_EnemyModel.bossTimeLimit);
                m_MainView.bossSceneView.StartSequence(BossSceneView.EBossSceenSequence.StageIntro);
            }
            else if (m_MainView.bossSceneView.stageAnimator.gameObject.activeSelf)
            {
                // The boss fight is over: the scene plays back out and its last event ends it.
                m_MainView.bossSceneView.StartSequence(BossSceneView.EBossSceenSequence.StageIntro, true);
            }
            UpdateStage();
            UpdateBossState();
        }

        private void UpdateStage()
        {
            m_MainView.SetStage(m_ProgressionModel.stageProgression, m_ProgressionModel.battleProgression, m_ProgressionModel.enemiesPerStage);
        }

        /// <summary>
        /// The fight boss button shows in the grind that follows a lost or left boss fight.
        /// </summary>
        private void UpdateBossState()
        {
            m_MainView.SetBossState(m_GameplayModel.isBossFight, m_GameplayModel.currentState == EGameplayState.Grind);
        }
    }
}
