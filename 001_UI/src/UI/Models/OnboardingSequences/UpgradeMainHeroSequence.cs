/*
 * Prompts the player to level the main hero. It takes the current onboarding slot only while the
 * upgrade is affordable, then highlights the button and listens for a level change. Each later
 * check ends it as complete after a level-up, ends it unfinished if the upgrade is no longer
 * affordable, and otherwise sends the highlight again. Ending hides the pointer and unsubscribes.
 */
using BelroLix.Domain;

namespace UI.Models.OnboardingSequences
{
	public class UpgradeMainHeroSequence : OnboardingSequence
	{
		private bool m_HeroLeveledUp;

		public UpgradeMainHeroSequence( DataContainer dataContainer, PersistentData persistentData, string sequenceKey ) : base( dataContainer, persistentData, sequenceKey )
		{
			m_HeroLeveledUp = isComplete;
		}

		private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }

		protected override void CheckOnboardingConditionsHelper()
		{
			if( !isCurrentSequence )
			{
				if( m_HeroModel.canAfford && m_MainModel.SetCurrentSequence( this ) )
				{
					m_MainModel.SendOnboardingEvent( EOnboardingSequenceLabel.HighlightUpgradeMainHero, this );
					m_HeroModel.onLevelChangedEvent += OnHeroLevelChanged;
				}
			}
			else if( m_HeroLeveledUp )
			{
				EndSequence( true );
			}
			else if( !m_HeroModel.canAfford )
			{
				EndSequence( false );
			}
			else
			{
				m_MainModel.SendOnboardingEvent( EOnboardingSequenceLabel.HighlightUpgradeMainHero, this );
			}
		}

		protected override void EndSequenceHelper()
		{
			m_MainModel.SendOnboardingEvent( EOnboardingSequenceLabel.HideOnboardingPointer, this );
			m_HeroModel.onLevelChangedEvent -= OnHeroLevelChanged;
		}

		private void OnHeroLevelChanged()
		{
			m_HeroLeveledUp = true;
		}
	}
}
