/*
 * Flashes every player flash view, in list order, each time the hero model reports a level change;
 * the view list is held by reference, not copied.
 */
using System.Collections.Generic;
using UI.Models;

namespace UI.Controllers
{
    public class PlayerTintController
    {
        private List<CharacterFlashView> m_Flashes;

        public PlayerTintController( DataContainer dataContainer, List<CharacterFlashView> views )
        {
            m_Flashes = views;
            dataContainer.heroModel.onLevelChangedEvent += TriggerFlash;
        }

        private void TriggerFlash( )
        {
            for ( int i = 0; i < m_Flashes.Count; i++ )
            {
                m_Flashes[i].TriggerFlash( );
            }
        }
    }
}
