/*
 * Connects skill models to their skill buttons by shared index. The constructor subscribes each
 * model's unlock, cooldown-start and cooldown-timer events, initializes the view at the same index
 * and binds its button to OnButtonClicked, then hides all buttons. A button reappears only when
 * its skill reports an unlock, and rewind hides them all again. SpawnGoldOnTap computes a gold
 * drop scaled by the skill at index 4.
 */
using Data;
using Gameplay.Models;
using BelroLix.Houston.Services;
using System.Collections.Generic;
using UI.Models;
using UI.Views;
using UnityEngine;

namespace UI.Controllers
{
    public class SkillsController
    {
        private List<SkillView> m_SkillViewList = new List<SkillView>( );
        private DataContainer m_DataContainer;

        public SkillsController( DataContainer dataContainer, List<SkillView> skillViews )
        {
            m_DataContainer = dataContainer;
            m_SkillViewList = skillViews;

            // The view list is indexed by the same i, so it must hold at least as many views as
            // there are skill models.
            for ( int i = 0; i < m_SkillModelList.Count; i++ )
            {
                m_SkillModelList[i].onUnlockedCB += OnSkillUnlocked;
                m_SkillModelList[i].onCooldownStart += OnStartCooldown;
                m_SkillModelList[i].updateCooldownTimer += UpdateSkillCooldownTimer;
                // Copied so each button's lambda keeps its own skill index.
                int index = i;
                var view = m_SkillViewList[i];
                view.Init( );
                view.skillBtn.onClick.AddListener( ( ) => { OnButtonClicked( index ); } );

                // This subscription sits inside the loop, so OnRewind is added once per skill
                // model and runs that many times on each rewind.
                m_DataContainer.mainHeroMenuModel.onRewind += OnRewind;
            }

            // Every button starts hidden, and OnSkillUnlocked shows them one at a time.
            m_SkillViewList.ForEach( ( x ) => { x.HideButton( ); } );
        }

        private HeroModel m_HeroModel
        {
            get
            {
                return m_DataContainer.heroModel;
            }
        }

        private EnemyModel m_EnemyModel
        {
            get
            {
                return m_DataContainer.enemyModel;
            }
        }

        private GameplayModel m_GameplayModel
        {
            get
            {
                return m_DataContainer.gameplayModel;
            }
        }

        private FormulaData m_FormulaData
        {
            get
            {
                return m_DataContainer.formulaData;
            }
        }

        private ProgressionModel m_ProgressionModel
        {
            get
            {
                return m_DataContainer.progressionModel;
            }
        }

        public DailyDungeonModel m_DailyDungeonModel
        {
            get
            {
                return m_DataContainer.dailyDungeonModel;
            }
        }

        private CollectableManagerModel m_CollectableMgrModel
        {
            get
            {
                return m_DataContainer.collectableManagerModel;
            }
        }

        private List<SkillModel> m_SkillModelList
        {
            get
            {
                return m_DataContainer.skillModelList;
            }
        }

        private void OnRewind( )
        {
            m_SkillViewList.ForEach( ( x ) => { x.HideButton( ); } );
        }

        private void OnButtonClicked( int skillIndex )
        {
            var skillModel = m_SkillModelList[skillIndex];

            // Clicks on a skill that cannot activate are dropped, and activation uses the skill's
            // current level.
            if ( skillModel.canActivate )
            {
                // The usage counter counts only clicks that activate the skill.
                m_DataContainer.telemetryModel.skillsUsedOnBoss[skillIndex]++;
                skillModel.Activate( skillModel.level, true );
            }
        }

        /// <summary>
        /// Forwards the remaining and maximum cooldown times unchanged to the view at the skill's
        /// index.
        /// </summary>
        public void UpdateSkillCooldownTimer( int index, float timer, float maxTime )
        {
            m_SkillViewList[index].UpdateSkillCooldownTimer( timer, maxTime );
        }

        /// <summary>
        /// Removes every listener on that button, including the click handler added in the
        /// constructor.
        /// </summary>
        public void OnSkillViewDisabled( int index )
        {
            m_SkillViewList[index].skillBtn.onClick.RemoveAllListeners( );
        }

        public void OnSkillUnlocked( int index )
        {
            m_SkillViewList[index].ShowButton( );
        }

        public void OnStartCooldown( int index )
        {
        }

        private void SpawnGoldOnTap( )
        {
            // The drop base comes from stage progression normally and from the daily dungeon
            // difficulty while in a dungeon.
            double value = m_DataContainer.progressionModel.GetValueDroppedForProgressionState( !m_GameplayModel.inDungeon
                ? m_ProgressionModel.stageProgression : m_DailyDungeonModel.difficultyLevel );

            value = m_DataContainer.currencyModel.ApplyMultipliers( value );
            // Scaled by the level of the skill at index 4 times its bonus per level: level 3 with
            // a bonus of 0.5 gives x1.5, and level 0 makes the drop 0.
            value *= m_SkillModelList[4].level * m_DataContainer.skillDataList[4].bonusPerLevel;

            // The tenfold multiplier applies when the roll is below tenTimesGoldChance, so a
            // chance of 0.1 gives x10 on about 10% of taps.
            if ( UnityEngine.Random.Range( 0.0f, 1.0f ) < m_DataContainer.currencyModel.tenTimesGoldChance )
            {
                value *= 10.0;
            }
            // One coin is spawned carrying the whole value.
            m_CollectableMgrModel.SpawnSoftCurrencyCoins( 1, value, 0 );
        }
    }
}
