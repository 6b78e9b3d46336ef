/*
 * Runs the tournament button and its three popups. On each model update
 * CheckTournamentAvailability decides whether the button and timer show. A click does one of three
 * things by state. An active tournament opens the status popup with a ranked list. A new
 * tournament loads the leaderboard, whose loaded event opens the start popup, and that popup's
 * confirm button calls StartTournament. A finished, unclaimed tournament opens the finish popup
 * with ranks and prize. The player's computed rank is kept in m_PlayerRank and passed to
 * ClaimReward by the claim button.
 */
using Data;
using BelroLix.Houston.Services;
using System;
using UI.Models;
using UI.Views;
using UnityEngine;

namespace UI.Controllers
{
    public class TournamentController
    {
        private DataContainer m_DataContainer;
        private TournamentView m_View;
        /// <summary>
        /// Set only while a ranked list is built in OnTournamentButtonClicked; the claim button
        /// reads it at click time, so the reward follows the rank shown most recently.
        /// </summary>
        private int m_PlayerRank;

        public TournamentController(DataContainer dataContainer, TournamentView view )
        {
            m_DataContainer = dataContainer;
            m_View = view;
            m_View.tournamentButton.onClick.AddListener( OnTournamentButtonClicked );
            m_View.startPopup.confirmButton.onClick.AddListener( StartTournament );
            m_View.finishPopup.claimButton.onClick.AddListener( () => m_TournamentModel.ClaimReward( m_PlayerRank ) );
            m_DataContainer.onModelUpdate += CheckTournamentAvailability;
            m_LeaderboardModel.onLeaderboardLoaded += OnNewTournamentReady;
        }

        private TournamentModel m_TournamentModel
        {
            get
            {
                return m_DataContainer.tournamentModel;
            }
        }

        private StatTrackingModel m_StatTrackingModel
        {
            get
            {
                return m_DataContainer.statTrackingModel;
            }
        }

        private RewindMenuModel m_RewindMenuModel
        {
            get
            {
                return m_DataContainer.rewindMenuModel;
            }
        }

        private ProgressionModel m_ProgressionModel
        {
            get
            {
                return m_DataContainer.progressionModel;
            }
        }

        private Data.TournamentData m_TournamentData
        {
            get
            {
                return m_DataContainer.tournamentData;
            }
        }

        private LeaderboardModel m_LeaderboardModel
        {
            get
            {
                return m_DataContainer.leaderboardModel;
            }
        }

        private NotificationModel m_NotificationModel
        {
            get
            {
                return m_DataContainer.notificationModel;
            }
        }

        public void CheckTournamentAvailability( )
        {
            // A pending "Tournament Over" notification message opens the popup for the current
            // state once. Clearing the message and the detected flag stops it from firing again on
            // the next model update.
            if ( m_NotificationModel.callbackMessage.Equals( "Tournament Over" ) )
            {
                OnTournamentButtonClicked( );
                m_NotificationModel.callbackMessage = string.Empty;
                m_NotificationModel.callbackDetected = false;
            }

            // The button shows while a tournament is new, running, or finished with its reward
            // unclaimed; the timer shows only while a tournament is running.
            m_View.tournamentButton.gameObject.SetActive( m_TournamentModel.newTournamentAvailable || m_TournamentModel.tournamentActive || ( m_TournamentModel.tournamentComplete && !m_TournamentModel.rewardClaimed ) );
            m_View.timerText.gameObject.SetActive( m_TournamentModel.tournamentActive );
            if ( m_TournamentModel.tournamentActive )
            {
                // Remaining time is the end time minus the current UTC time.
                m_View.SetTimeRemaining( m_TournamentModel.tournamentEndTime - DateTime.UtcNow );
            }
        }

        private void StartTournament( )
        {
            // Difficulty is the highest gig reached stat, cast to int so any fraction is dropped.
            m_TournamentModel.tournamentDifficultyLevel = ( int ) m_StatTrackingModel[StatTrackingData.EStatType.HighestGigReached];

            int max = m_TournamentData.numberOfOpponents;
            TournamentOpponent[] opponents = new TournamentOpponent[max];
            // count is how many slots were filled from ghost data. Any shortfall, such as 6 of 10,
            // leads to GenerateArtificialOpponents being called with the filled count.
            int count = m_LeaderboardModel.GetGhostDataOpponents( max, ref opponents );

            if ( max - count > 0 )
                m_LeaderboardModel.GenerateArtificialOpponents( count, ref opponents );

            m_TournamentModel.StartTournament( opponents );
        }

        /// <summary>
        /// status is not checked, so the start popup opens with the configured first, second and
        /// third prizes whenever the load event fires.
        /// </summary>
        private void OnNewTournamentReady( AsynCallStatus status )
        {
            m_View.startPopup.SetPrizes( m_TournamentData.firstPrize, m_TournamentData.secondPrize, m_TournamentData.thirdPrize );
            m_View.startPopup.OpenPopup( );
        }

        public void OnTournamentButtonClicked( )
        {
            Debug.Log( "[CALL] " + m_TournamentModel.tournamentActive + " " + m_TournamentModel.newTournamentAvailable + " " + m_TournamentModel.tournamentComplete + " " + m_TournamentModel.rewardClaimed );
            if ( m_TournamentModel.tournamentActive )
            {
                m_DataContainer.telemetryModel.TournamentLeaderboard( );

                m_View.statusPopupView.SetTimeRemaining( m_TournamentModel.tournamentEndTime.Subtract( DateTime.UtcNow ) );

                m_TournamentModel.SortOpponentList( );

                m_View.statusPopupView.ClearItems( );

                // previousLevel holds the previous entry's level. Equal levels
                // share a rank and rankInc counts the ties, giving competition ranking: levels 9,
                // 7, 7, 5 rank as 1, 2, 2, 4.
                int rank = 0, previousLevel = int.MaxValue, rankInc = 0, previousRankChange = 0;
                bool playerSpawned = false;

                int playerLevel = m_TournamentModel.playerMaxLevel;

                for ( int i = 0; i < m_TournamentModel.opponents.Length; i++ )
                {
                    // Each opponent's level is read for the seconds elapsed so far, so shown
                    // levels move with tournament time.
                    int time = ( int ) m_TournamentModel.elapsedTournamentTime.TotalSeconds;

                    int opponentLevel = m_TournamentModel.opponents[i].GetLevel( time );

                    // The player is inserted before the first opponent whose level is not above
                    // theirs, so on a tie the player is listed ahead of the tied opponents and
                    // shares their rank.
                    if ( false == playerSpawned && playerLevel >= opponentLevel )
                    {
                        if ( playerLevel < previousLevel )
                        {
                            rank += rankInc + 1;
                            rankInc = 0;
                        }
                        else rankInc++;

                        m_PlayerRank = rank;

                        // A stored rank of 0 means no earlier rank, so the change is 0. Otherwise
                        // the change is old rank minus new rank, positive when the player moved
                        // up: a move from 5 to 2 gives 3. The new rank is then stored for the next
                        // opening.
                        if ( m_TournamentModel.playersPreviousTournamentRank == 0 )
                            previousRankChange = 0;
                        else previousRankChange = m_TournamentModel.playersPreviousTournamentRank - m_PlayerRank;

                        m_TournamentModel.playersPreviousTournamentRank = m_PlayerRank;

                        previousLevel = playerLevel;
                        m_View.statusPopupView.AddNewItemView( rank, m_TournamentModel.GetPlayerName( ), playerLevel.ToString( ), true, previousRankChange );
                        playerSpawned = true;
                    }

                    // Trace for player level 7 and opponents at 9, 7, 5: the 9 takes rank 1, and
                    // the player, below 9, takes rank 2. The tied 7 stays at 2 with rankInc 1. The
                    // 5 jumps to 2 + 1 + 1 = 4.
                    if ( opponentLevel < previousLevel )
                    {
                        rank += rankInc + 1;
                        rankInc = 0;
                    }
                    else rankInc++;

                    previousLevel = opponentLevel;
                    if ( m_TournamentModel.opponents[i].previousRank == 0 )
                        previousRankChange = 0;
                    else previousRankChange = m_TournamentModel.opponents[i].previousRank - rank;

                    // Each opponent keeps its rank so the next opening can show how far it moved.
                    m_TournamentModel.opponents[i].previousRank = rank;

                    m_View.statusPopupView.AddNewItemView( rank, m_TournamentModel.opponents[i].opponentName, opponentLevel.ToString( ), false, previousRankChange );
                }

                // Reached when no opponent had a level at or below the player's, so the player
                // goes last; with no opponents at all the player gets rank 1.
                if ( false == playerSpawned )
                {
                    if ( playerLevel < previousLevel )
                    {
                        rank += rankInc + 1;
                        rankInc = 0;
                    }
                    else rankInc++;

                    m_PlayerRank = rank;

                    if ( m_TournamentModel.playersPreviousTournamentRank == 0 )
                        previousRankChange = 0;
                    else previousRankChange = m_TournamentModel.playersPreviousTournamentRank - m_PlayerRank;
                    m_TournamentModel.playersPreviousTournamentRank = m_PlayerRank;

                    previousLevel = playerLevel;
                    m_View.statusPopupView.AddNewItemView( rank, m_TournamentModel.GetPlayerName(), playerLevel.ToString(), true, previousRankChange );
                }

                m_View.statusPopupView.OpenPopup( );
            }
            else if ( m_TournamentModel.newTournamentAvailable )
            {
                // Only requests the leaderboard; the start popup appears later from
                // OnNewTournamentReady.
                m_LeaderboardModel.LoadLeaderboard( m_TournamentData.numberOfOpponents );
            }
            else if ( m_TournamentModel.tournamentComplete && !m_TournamentModel.rewardClaimed )
            {
                // Same ranking pass as the status popup, written to the finish popup; the rank it
                // sets for the player also picks the prize and threshold shown below.
                m_TournamentModel.SortOpponentList( );
                m_View.finishPopup.ClearItems( );

                int rank = 0, previousLevel = int.MaxValue, rankInc = 0, previousRankChange = 0;
                bool playerSpawned = false;

                int playerLevel = m_TournamentModel.playerMaxLevel;

                for ( int i = 0; i < m_TournamentModel.opponents.Length; i++ )
                {
                    int time = ( int ) m_TournamentModel.elapsedTournamentTime.TotalSeconds;

                    int opponentLevel = m_TournamentModel.opponents[i].GetLevel( time );

                    if ( false == playerSpawned && playerLevel >= opponentLevel )
                    {
                        if ( playerLevel < previousLevel )
                        {
                            rank += rankInc + 1;
                            rankInc = 0;
                        }
                        else rankInc++;

                        m_PlayerRank = rank;

                        if ( m_TournamentModel.playersPreviousTournamentRank == 0 )
                            previousRankChange = 0;
                        else previousRankChange = m_TournamentModel.playersPreviousTournamentRank - m_PlayerRank;

                        m_TournamentModel.playersPreviousTournamentRank = m_PlayerRank;

                        previousLevel = playerLevel;
                        m_View.finishPopup.AddNewItemView( rank, m_TournamentModel.GetPlayerName( ), playerLevel.ToString( ), true, previousRankChange );
                        playerSpawned = true;
                    }

                    if ( opponentLevel < previousLevel )
                    {
                        rank += rankInc + 1;
                        rankInc = 0;
                    }
                    else rankInc++;

                    previousLevel = opponentLevel;
                    if ( m_TournamentModel.opponents[i].previousRank == 0 )
                        previousRankChange = 0;
                    else previousRankChange = m_TournamentModel.opponents[i].previousRank - rank;

                    m_TournamentModel.opponents[i].previousRank = rank;

                    m_View.finishPopup.AddNewItemView( rank, m_TournamentModel.opponents[i].opponentName, opponentLevel.ToString( ), false, previousRankChange );
                }

                if ( false == playerSpawned )
                {
                    if ( playerLevel < previousLevel )
                    {
                        rank += rankInc + 1;
                        rankInc = 0;
                    }
                    else rankInc++;

                    m_PlayerRank = rank;

                    if ( m_TournamentModel.playersPreviousTournamentRank == 0 )
                        previousRankChange = 0;
                    else previousRankChange = m_TournamentModel.playersPreviousTournamentRank - m_PlayerRank;
                    m_TournamentModel.playersPreviousTournamentRank = m_PlayerRank;

                    previousLevel = playerLevel;
                    m_View.finishPopup.AddNewItemView( rank, m_TournamentModel.GetPlayerName(), playerLevel.ToString(), true, previousRankChange );
                }

                // Prize and threshold are both looked up from the player's final rank.
                m_View.finishPopup.SetPrize( m_TournamentModel.GetPrize( m_PlayerRank ), m_TournamentModel.GetThreshold( m_PlayerRank ) );
                m_View.finishPopup.OpenPopup( );
            }
        }

        /// <summary>
        /// Returns the Google network user name when MSDK reports that connection. Otherwise it
        /// returns the Unity Social local user name when that user is authenticated, and failing
        /// both, a localized placeholder text.
        /// </summary>
        private string GetPlayerName( )
        {
            MSDK.msdk_NetworkId playServiceNetworkId = MSDK.msdk_NetworkId.msdk_network_id_google;

            if( MSDK.SocialConnection_IsConnected( playServiceNetworkId ) == MSDK.MSDK_TRUE )
            {
                return MSDK.SocialConnection_GetInfo( playServiceNetworkId ).username;
            }
            else if ( Social.localUser.authenticated )
            {
                return Social.localUser.userName;
            }

            return HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders( "$[461]" );
        }
    }
}
