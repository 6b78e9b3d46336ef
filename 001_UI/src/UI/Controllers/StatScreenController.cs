/*
 * Builds the stats screen once. For each stat tracking entry it adds a row with the stat's label
 * and current value, then subscribes to that stat's callback so later changes rewrite the same
 * row. Total playtime is shown as a time span and every other stat through NumberStringGenerator.
 * Entries whose label contains "Taps Sidekick" get no row and no callback.
 */
using Data;
using System.Collections.Generic;
using System.Linq;
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    public class StatScreenController
    {
        private StatsScreenView m_MainView;
        private DataContainer m_DataContainer;

        public StatScreenController( StatsScreenView view, DataContainer container )
        {
            m_DataContainer = container;
            m_MainView = view;

            int row = 0;
            for ( int i = 0; i < m_StatTrackingData.Count; i++ )
            {
                if ( true == m_StatTrackingData[i].labelString.Contains( "Taps Sidekick" ) )
                    continue;

                // The model is indexed by stat type. Playtime is read as seconds, so 3725.8 floors
                // to 3725 and shows as 01:02:05.
                double value = m_StatTrackingModel[m_StatTrackingData[i].statType];
                // Playtime starts in the same hours-minutes-seconds form its updates use.
                m_MainView.AddItem( m_StatTrackingData[i].labelString, m_StatTrackingData[i].statType == StatTrackingData.EStatType.TotalPlaytime ? System.TimeSpan.FromSeconds( System.Math.Floor( value ) ).ToString( ) : NumberStringGenerator.GetString( value ) );
                // Captured as the row index passed to ChangeValue: the position of the row just
                // added, which skipped entries do not advance.
                int index = row++;

                if ( m_StatTrackingData[i].statType == StatTrackingData.EStatType.TotalPlaytime )
                {
                    // Each lambda is added to the stat's delegate with +=, so it runs alongside
                    // any other handlers registered for that stat type.
                    m_StatTrackingModel.callbackTable[m_StatTrackingData[i].statType] += ( statValue ) =>
                    {
                        m_MainView.ChangeValue( index, System.TimeSpan.FromSeconds( System.Math.Floor( statValue ) ).ToString( ) );
                    };
                }
                else
                {
                    m_StatTrackingModel.callbackTable[m_StatTrackingData[i].statType] += ( statValue ) =>
                    {
                        m_MainView.ChangeValue( index, NumberStringGenerator.GetString( statValue ) );
                    };
                }
            }
        }

        private StatTrackingModel m_StatTrackingModel
        {
            get
            {
                return m_DataContainer.statTrackingModel;
            }
        }

        private List<StatTrackingData> m_StatTrackingData
        {
            get
            {
                return m_DataContainer.statTrackingData;
            }
        }
    }
}
