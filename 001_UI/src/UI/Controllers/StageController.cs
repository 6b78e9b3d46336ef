/*
 * Keeps the stage view in step with perk models. Each perk model's flash event flashes the stage
 * part whose number the event carries, and its unlock event shows that part. Subscriptions are
 * made once in the constructor, for the perks present at that time, and are never removed.
 */
using System.Collections.Generic;
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    public class StageController
    {
        private DataContainer m_DataContainer;
        private StageView m_View;

        public StageController( DataContainer dc, StageView view )
        {
            m_DataContainer = dc;
            m_View = view;

            for ( int i = 0; i < m_PerkModelList.Count; i++ )
            {
                PerkModel perkModel = m_PerkModelList[i];
                perkModel.onPerkFlash += OnPerkVisible;
                perkModel.onPerkUnlocked += OnPartUnlocked;
            }
        }

        private List<PerkModel> m_PerkModelList
        {
            get
            {
                return m_DataContainer.perkModelList;
            }
        }

        private void OnPerkVisible( int partNumber )
        {
            m_View.FlashPart( partNumber );
        }

        private void OnPartUnlocked( int partNumber )
        {
            m_View.ShowPart( partNumber );
        }
    }
}
