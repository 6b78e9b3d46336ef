using System;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The in-game screen over the stage: the tap area, the currency counters, the stage reached,
    /// the enemy's health and the boss fight's buttons and timer.
    /// </summary>
    public class GameplayView : MonoBehaviour
    {
        /// <summary>
        /// Called by BossSceneView when the boss scene ends because the player left the boss.
        /// </summary>
        [NonSerialized]
        public Action triggerLeaveBoss;

        /// <summary>
        /// The tap area over the enemy.
        /// </summary>
        public Gameplay.TouchTrigger tapTrigger;
        public Button fightBossButton;
        public Button leaveBossButton;
        /// <summary>
        /// The boss scene whose intro starts with each boss fight.
        /// </summary>
        public BossSceneView bossSceneView;

        public LocalizedText softCurrencyText;
        public LocalizedText hardCurrencyText;
        public LocalizedText stageText;
        public LocalizedText battleProgressText;
        public LocalizedText enemyHealthText;
        public Image enemyHealthBar;
        public GameObject bossTimerRoot;
        public LocalizedText bossTimerText;
        public Image bossTimerBar;
        /// <summary>
        /// Shown before the stage number, e.g. "$[...]" for "Gig".
        /// </summary>
        public string stagePrefix = "";

        public void ShowView()
        {
            gameObject.SetActive(true);
        }

        public void HideView()
        {
            gameObject.SetActive(false);
        }

        public void SetSoftCurrency(double softCurrency)
        {
            softCurrencyText.SetTemplateText(NumberStringGenerator.GetString(softCurrency));
        }

        public void SetHardCurrency(int hardCurrency)
        {
            hardCurrencyText.SetTemplateText(hardCurrency.ToString());
        }

        /// <summary>
        /// battle counts the enemies beaten on this stage, e.g. 3 of 10 shows "3/10".
        /// </summary>
        public void SetStage(int stage, int battle, int enemiesPerStage)
        {
            stageText.SetTemplateText(stagePrefix + stage);
            battleProgressText.SetTemplateText(battle + "/" + enemiesPerStage);
        }

        public void SetEnemyHealth(double health, double maxHealth)
        {
            enemyHealthText.SetTemplateText(NumberStringGenerator.GetString(Math.Max(0d, health)));
            enemyHealthBar.fillAmount = maxHealth > 0d ? (float)(health / maxHealth) : 0f;
        }

        /// <summary>
        /// The bar empties as the boss time runs out; the text shows whole seconds left, rounded up.
        /// </summary>
        public void SetBossTimer(float timeRemaining, float timeLimit)
        {
            bossTimerText.SetTemplateText(Mathf.CeilToInt(Mathf.Max(0f, timeRemaining)).ToString());
            bossTimerBar.fillAmount = timeLimit > 0f ? timeRemaining / timeLimit : 0f;
        }

        /// <summary>
        /// During a boss fight the timer and the leave button show; after a lost or left boss
        /// fight the fight button shows instead.
        /// </summary>
        public void SetBossState(bool inBossFight, bool canFightBoss)
        {
            bossTimerRoot.SetActive(inBossFight);
            leaveBossButton.gameObject.SetActive(inBossFight);
            fightBossButton.gameObject.SetActive(canFightBoss);
        }
    }
}
