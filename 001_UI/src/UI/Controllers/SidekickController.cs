/*
 * Ties one sidekick, chosen by id, to its view. Model events show the view on purchase, hide it on
 * burnout, and show it again on revive when the sidekick's level is above zero. While the view is
 * active, its attack callback deals the model's strike damage to the enemy. Taps outside boss
 * fights count a stat and play the sidekick's strum.
 */
using UI.Models;
using UnityEngine.UI;
using UI.Views;
using Data;
using UnityEngine;

namespace UI.Controllers
{
    public class SidekickController
    {
        SidekickView m_MainView = null;
        AudioView m_AudioView = null;
        DataContainer m_DataContainer = null;
        /// <summary>
        /// Index into the container's sidekick lists; the model and data shortcuts below read their
        /// list at this index.
        /// </summary>
        int m_HeroId = -1;

        EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }
        SidekickModel m_SidekickModel { get { return m_DataContainer.sidekickModelList[m_HeroId]; } }
        SidekickData m_HeroData { get { return m_DataContainer.sidekickDataList[m_HeroId]; } }
        GameplayModel m_GameplayModel { get { return m_DataContainer.gameplayModel; } }
        StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

        public SidekickController(DataContainer dataContainer, int id, SidekickView view, AudioView audioView)
        {
            m_DataContainer = dataContainer;
            m_HeroId = id;
            m_AudioView = audioView;

            if (null != view)
            {
                m_MainView = view;

                m_MainView.Init(OnSidekickClicked);

                m_SidekickModel.onAttackSpeedChangedCB += (speed) => { UpdateView(); };

                m_SidekickModel.onSidekickPurchasedCB += (x) => { OnSidekickPurchased(); };
                m_SidekickModel.onBurnoutStart += (x, showFX) => { OnSidekickBurnout(showFX); };
                m_SidekickModel.onRevive += (x) => { OnSidekickRevive(); };
            }
        }

        public void ShowView()
        {
            // Removing before adding leaves at most one attack subscription; attacks are wired
            // only when the view becomes active and unwired when it is hidden.
            if (!m_MainView.gameObject.activeSelf)
            {
                m_MainView.onSidekickAttackCB -= OnSidekickAttack;
                m_MainView.onSidekickAttackCB += OnSidekickAttack;
                m_MainView.gameObject.SetActive(true);
            }
        }

        public void HideView()
        {
            if (m_MainView.gameObject.activeSelf)
            {
                m_MainView.onSidekickAttackCB -= OnSidekickAttack;
                m_MainView.gameObject.SetActive(false);
            }
        }

        public void OnSidekickPurchased()
        {
            ShowView();
            UpdateView();
        }

        public void UpdateView()
        {
            var vd = new SidekickView.ViewData();
            vd.attackSpeed = m_SidekickModel.attackSpeed;

            m_MainView.UpdateView(vd);
        }

        public void OnSidekickAttack()
        {
            // Each attack from the view applies the model's current strike damage to the enemy.
            m_EnemyModel.TakeDamage(m_SidekickModel.strikeDamage, false, false, false);

        }

        public void OnSidekickClicked()
        {
            //Make sure that we are not in boss
            if (m_GameplayModel.currentState != Models.EGameplayState.DailyBoss && m_GameplayModel.currentState != Models.EGameplayState.MainBoss)
            {
                // The stat key counting taps comes from this sidekick's data.
                m_StatTrackingModel[m_HeroData.numberOfTaps]++;

                m_AudioView.SidekickStrum(m_HeroId);
                m_MainView.wasTapped = true;
            }
        }

        void OnSidekickBurnout(bool showFX)
        {
            m_MainView.Burnout(showFX);
            HideView();
        }

        void OnSidekickRevive()
        {
            // A level-0 sidekick stays hidden on revive, but its view still receives the revive
            // and the attack speed update.
            if(m_SidekickModel.level > 0)
            {
                ShowView();
            }

            m_MainView.Revive();
            UpdateView();
        }
    }
}
