/*
 * Turns skill activations into cannon effects on the stage. The constructor subscribes each skill
 * model's duration updates to SetTimer. Only skills whose effect is critical taps, instant damage
 * or sidekick speed boost also get a start handler, and that handler calls ActivateCannon. A
 * skill's index doubles as the index into the cannon view list. A cannon fires only when the perk
 * for its view's stage part has a level above zero.
 */
using System.Collections.Generic;
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    public class CannonController
    {
        private List<CannonView> m_CannonViews;
        private DataContainer m_DataContainer;

        /// <summary>
        /// views is copied into a new list, so later changes to the passed array do not change
        /// which cannons exist.
        /// </summary>
        public CannonController( DataContainer dataContainer, CannonView[] views )
        {
            m_CannonViews = new List<CannonView>( views );
            m_DataContainer = dataContainer;

            for ( int i = 0; i != m_SkillModelList.Count; i++ )
            {
                // Duration updates from every skill go to SetTimer, which only calls
                // CannonIsFiring for a skill with a cannon view and ignores the timer value.
                m_SkillModelList[i].updateDurationTimer += SetTimer;
                if ( m_SkillModelList[i].skillData.skillEffect == Data.SkillData.ESkillEffect.CriticalTaps ||
                    m_SkillModelList[i].skillData.skillEffect == Data.SkillData.ESkillEffect.InstantDamage ||
                    m_SkillModelList[i].skillData.skillEffect == Data.SkillData.ESkillEffect.SidekickSpeedBoost )
                {
                    m_SkillModelList[i].onSkillStart += ( int skill, bool cooldown ) =>
                        {
                            ActivateCannon( skill, m_SkillModelList[0].GetDurationRemaining( ) );
                        };
                }
            }
        }

        private List<SkillModel> m_SkillModelList
        {
            get
            {
                return m_DataContainer.skillModelList;
            }
        }

        private void ActivateCannon( int skillIndex, float timer )
        {
            // Skill indexes beyond the cannon view count are ignored, so a skill without a cannon
            // causes no error.
            if ( skillIndex < m_CannonViews.Count && HasStagePart( m_CannonViews[skillIndex].stagePartNeeded ) )
            {
                // Instant cannons fire for their own instantFireDuration, and the others go
                // through SetTimer with the timer passed in.
                if ( m_CannonViews[skillIndex].isInstant )
                {
                    SetTimerInstant( skillIndex );
                }
                else
                {
                    SetTimer( skillIndex, timer );
                }
                m_CannonViews[skillIndex].SetCannon( true );
            }
        }

        private void SetTimer( int skillIndex, float timer )
        {
            if ( skillIndex < m_CannonViews.Count )
            {
                m_CannonViews[skillIndex].CannonIsFiring( );
            }
        }

        private void SetTimerInstant( int skillIndex )
        {
            m_CannonViews[skillIndex].SetTimer( m_CannonViews[skillIndex].instantFireDuration );
        }

        /// <summary>
        /// The first perk whose stagePartNumber matches decides the answer: level 1 or higher gives
        /// true, and level 0 gives false. Later perks with the same part number are never looked
        /// at, and no match at all gives false.
        /// </summary>
        private bool HasStagePart( int partNumber )
        {
            for ( int i = 0; i < m_DataContainer.perkModelList.Count; i++ )
            {
                if ( m_DataContainer.perkModelList[i].perkData.stagePartNumber == partNumber )
                {
                    return m_DataContainer.perkModelList[i].level > 0;
                }
            }
            return false;
        }
    }
}
