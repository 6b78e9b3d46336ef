/*
 * Drives the sidekick menu. It builds one item view-data entry per sidekick model, copies model
 * state into them on each model update and pushes the whole view data to the menu view. The menu
 * model's toggle event calls ShowView or HideView. ShowView subscribes currency, denomination,
 * rewind and unlock events and wires the buttons, and HideView undoes the same set, so the two
 * must stay paired. Level-up clicks either revive a burned-out sidekick for hard currency or level
 * it up.
 */
using BelroLix.Houston.Services;
using System.Collections.Generic;
using UI.Models;
using UI.Views;
using UnityEngine;

namespace UI.Controllers
{
    public class SidekickMenuController
    {
        private DataContainer m_DataContainer;
        private SidekickMenuView.ViewData m_ViewData = new SidekickMenuView.ViewData( );

        public SidekickMenuController( DataContainer dataContainer, SidekickMenuView hmView )
        {
            m_DataContainer = dataContainer;

            // m_MainView is assigned only here, and only when a view is passed; Init receives the
            // sidekick count so an item view can exist for each model.
            if ( null != hmView )
            {
                m_MainView = hmView;
                m_MainView.Init( m_SidekickModelList.Count );
            }

            m_SidekickMenuModel.onMenuToggleEvent += OnMenuToggled;

            // The list index matches the sidekick model index, and UpdateSidekickViewDataList
            // relies on this one-to-one order.
            m_ViewData.sidekickViewDataList = new List<SidekickMenuItemView.ViewData>( );
            for ( int i = 0; i < m_SidekickModelList.Count; i++ )
            {
                m_ViewData.sidekickViewDataList.Add( new SidekickMenuItemView.ViewData( m_SidekickModelList[i] ) );
            }

            // This subscription and the hard currency one below last for the controller's
            // lifetime, unlike those made in ShowView, so the view data keeps receiving model and
            // hard currency updates while the menu is hidden.
            m_DataContainer.onModelUpdate += UpdateView;

            m_CurrencyModel.onHardCurrencyChangedEvent += OnHardCurrencyChange;
        }

        private SidekickMenuView m_MainView { get; set; }

        private SidekickMenuModel m_SidekickMenuModel
        {
            get
            {
                return m_DataContainer.sidekickMenuModel;
            }
        }
        private FormulaData m_FormulaData
        {
            get
            {
                return m_DataContainer.formulaData;
            }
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

        private CurrencyModel m_CurrencyModel
        {
            get
            {
                return m_DataContainer.currencyModel;
            }
        }

        private SideKickInfoModel m_SidekickInfoModel
        {
            get
            {
                return m_DataContainer.sideKickInfoModel;
            }
        }

        private List<SidekickModel> m_SidekickModelList
        {
            get
            {
                return m_DataContainer.sidekickModelList;
            }
        }

        public void ShowView( )
        {

            m_CurrencyModel.onSoftCurrencyChangedEvent += OnSoftCurrencyChanged;
            m_SidekickMenuModel.onDenominationChanged += OnDenominationChanged;
            m_SidekickMenuModel.onRewind += OnRewind;

            foreach ( var sideKickModel in m_SidekickModelList )
            {
                sideKickModel.onSidekickUnlockedSkill += ResetUnlock;
            }

            // Button listeners are added only when the view is inactive and removed in HideView
            // only when it is active, so repeated ShowView calls do not stack duplicate handlers.
            if ( false == m_MainView.gameObject.activeSelf )
            {
                m_MainView.gameObject.SetActive( true );

                for ( int i = 0; i < m_MainView.sidekickViewList.Count; i++ )
                {
                    // A per-iteration copy, so each lambda keeps its own button index instead of
                    // sharing the loop variable's final value.
                    int index = i;

                    m_MainView.sidekickViewList[i].lvlUpBtn.onClick.AddListener( ( ) =>
                    {
                        OnLevelUpButtonClicked( index );
                    } );

                    m_MainView.sidekickViewList[i].heroBtn.onClick.AddListener( ( ) =>
                    {
                        m_DataContainer.sideKickInfoModel.ShowSideKickInfo( index );
                    } );
                }

                m_MainView.closeButton.onClick.AddListener( m_SidekickMenuModel.CloseMenu );
                m_MainView.denominationBtn.onClick.AddListener( m_SidekickMenuModel.NextDenomination );
            }

            // Any denomination other than max shows as "x" plus the enum's integer value, so a
            // value of 10 gives "x10". Max uses a localized placeholder key instead.
            m_ViewData.denomination = m_SidekickMenuModel.denomination != MenuModel.EDenomination.max ? "x" + ( int ) m_SidekickMenuModel.denomination : "$[89]";
            m_SidekickMenuModel.UpdateSidekicks( );
        }


        public void HideView( )
        {
            m_CurrencyModel.onSoftCurrencyChangedEvent -= OnSoftCurrencyChanged;
            m_SidekickMenuModel.onDenominationChanged -= OnDenominationChanged;
            m_SidekickMenuModel.onRewind -= OnRewind;

            foreach ( var sideKickModel in m_SidekickModelList )
            {
                sideKickModel.onSidekickUnlockedSkill -= ResetUnlock;
            }

            if ( m_MainView.gameObject.activeSelf )
            {
                for ( int i = 0; i < m_MainView.sidekickViewList.Count; i++ )
                {
                    m_MainView.sidekickViewList[i].lvlUpBtn.onClick.RemoveAllListeners( );
                    m_MainView.sidekickViewList[i].heroBtn.onClick.RemoveAllListeners( );
                }

                m_MainView.closeButton.onClick.RemoveListener( m_SidekickMenuModel.CloseMenu );
                m_MainView.denominationBtn.onClick.RemoveListener( m_SidekickMenuModel.NextDenomination );

                m_MainView.gameObject.SetActive( false );
            }

            // The info panel is closed even when the menu view was already hidden.
            m_SidekickInfoModel.CloseMenu( );
        }

        public void OnMenuToggled( bool show )
        {
            if ( true == show )
                ShowView( );
            else
                HideView( );
        }

        public void OnDenominationChanged( )
        {
            m_ViewData.denomination = m_SidekickMenuModel.denomination != MenuModel.EDenomination.max ? GetDenominationString( ) : "$[89]";
        }

        /// <summary>
        /// The amount is ignored; the handler reruns UpdateSidekicks and reformats the total
        /// sidekick DPS and the denomination from the menu model.
        /// </summary>
        public void OnSoftCurrencyChanged( double scAmount )
        {
            m_SidekickMenuModel.UpdateSidekicks( );
            m_ViewData.totalDPS = NumberStringGenerator.GetString( m_SidekickMenuModel.totalSidekickDps );
            m_ViewData.denomination = m_SidekickMenuModel.denomination != MenuModel.EDenomination.max ? GetDenominationString( ) : "$[89]"; ;
        }

        private void OnHardCurrencyChange( int hardCurrency )
        {
            m_ViewData.hardCurrency = hardCurrency;
        }

        private string GetDenominationString( )
        {
            return "x" + ( int ) m_SidekickMenuModel.denomination;
        }

        public void OnLevelUpButtonClicked( int index )
        {
            // A burned-out sidekick is revived: its revive cost is subtracted from hard currency
            // and reported to telemetry under the sidekick's hero name before Revive runs.
            // Otherwise the purchase effect plays at this item and the sidekick levels up.
            if ( m_SidekickModelList[index].isBurnedOut )
            {
                m_CurrencyModel.SubtractHardCurrency( m_SidekickModelList[index].reviveCost );
                m_DataContainer.telemetryModel.HCSpent( "sidekick revive", m_SidekickModelList[index].heroName, m_SidekickModelList[index].reviveCost );
                m_SidekickModelList[index].Revive( );
            }
            else
            {
                m_MainView.purchaseVFX.Activate( PurchaseVFXTarget.SidekickUpgrade, index );
                m_SidekickModelList[index].LevelUp( );
            }
        }

        private void OnRewind( )
        {
            Debug.Log( "Sidekick menu rewinding" );
        }

        public void UpdateView( )
        {
            UpdateSidekickViewDataList( );
            m_MainView.UpdateView( m_ViewData );
        }

        /// <summary>
        /// Refreshes each entry in place from the model at the same index, so the list must have
        /// been built with at least as many entries as there are sidekick models.
        /// </summary>
        private void UpdateSidekickViewDataList( )
        {
            for ( int i = 0; i < m_SidekickModelList.Count; i++ )
            {
                m_ViewData.sidekickViewDataList[i].UpdateViewModel( m_SidekickModelList[i] );
            }
        }

        private void ResetUnlock( int bandmateIndex )
        {
            m_MainView.PlayUnlockEffect( bandmateIndex );
        }
    }
}
