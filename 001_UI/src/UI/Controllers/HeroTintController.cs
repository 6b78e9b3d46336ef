/*
 * Flashes a bandmate's view whenever a sidekick levels up. The constructor subscribes TriggerFlash
 * to every sidekick model's level-up event, and the index that event carries selects the flash
 * view, so the view list must hold an entry for each index raised.
 */
using System.Collections.Generic;

namespace UI.Controllers
{
    using Models = UI.Models;

    public class HeroTintController
    {
        private List<CharacterFlashView> m_BandmateFlashes;

        public HeroTintController( DataContainer dataContainer, List<CharacterFlashView> flashViews )
        {
            m_BandmateFlashes = flashViews;

            List<Models.SidekickModel> sidekicks = dataContainer.sidekickModelList;

            for ( int i = 0; i != sidekicks.Count; i++ )
            {
                sidekicks[i].onSidekickLeveledUp += TriggerFlash;
            }
        }

        private void TriggerFlash( int bandmateIndex )
        {
            m_BandmateFlashes[bandmateIndex].TriggerFlash( );
        }
    }
}
