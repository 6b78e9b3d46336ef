/*
 * Guides the player's first tap. Once this sequence claims the current onboarding slot, it shows
 * the start-tapping prompt and listens for enemy damage. A later condition check ends it as
 * complete once any damage has landed. Ending hides the prompt and drops the listener.
 */
using BelroLix.Domain;

namespace UI.Models.OnboardingSequences
{
	public class StartTappingOnboardingSequence : OnboardingSequence
	{
		private bool m_PlayerStartedTapping;

		public StartTappingOnboardingSequence( DataContainer dataContainer, PersistentData persistentData, string sequenceKey ) : base( dataContainer, persistentData, sequenceKey )
		{
			// Starts from the stored completion state rather than from false.
			m_PlayerStartedTapping = isComplete;
		}

		private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }

		protected override void CheckOnboardingConditionsHelper()
		{
			if( !isCurrentSequence )
			{
				if( m_MainModel.SetCurrentSequence( this ) )
				{
					m_EnemyModel.takeDamageEvent += OnEnemyTakeDamage;
					m_MainModel.SendOnboardingEvent( EOnboardingSequenceLabel.ShowStartTapping, this );
				}
			}
			else if( m_PlayerStartedTapping )
			{
				EndSequence( true );
			}
		}

		protected override void EndSequenceHelper()
		{
			m_MainModel.SendOnboardingEvent( EOnboardingSequenceLabel.HideStartTapping, this );
			m_EnemyModel.takeDamageEvent -= OnEnemyTakeDamage;
		}

		/// <summary>
		/// Any damage counts, whatever the crit or hero flags say.
		/// </summary>
		private void OnEnemyTakeDamage( double dmg, bool isCrit, bool isHero )
		{
			OnPlayerStartsTapping();
		}

		private void OnPlayerStartsTapping()
		{
			m_PlayerStartedTapping = true;
		}
	}
}
