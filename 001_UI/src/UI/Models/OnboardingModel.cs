/*
 * Runs onboarding as several independent queues of sequences, each sequence with its own
 * persistence key prefix. Init builds the queues once, drops sequences already complete from each
 * front and activates each new head; after that every model update from the data container
 * re-checks the heads, dequeuing those whose conditions are met and activating the next. Only one
 * sequence at a time may hold the current slot, and only its events are passed on to listeners
 * through the shared update queue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Scripts;
using BelroLix.Domain;
using Data;
using UI.Models.OnboardingSequences;

namespace UI.Models
{
	public class OnboardingModel
	{
		public delegate void Callback();
		public delegate void OnboardingEvent( EOnboardingSequenceLabel label );
		public delegate void ConnectPopupButton( Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label );
		public OnboardingEvent outgoingEvent;
		public ConnectPopupButton connectPopupButton;
		
		DataContainer m_DataContainer;
		PersistentData m_PersistentData;
		ViewUpdateEvents m_UpdateEvents;
		List<Queue<OnboardingSequence>> m_SequenceQueues;

		public Callback onNoConditionsMetCB;
		public Callback onConsumableCollectedCB;
		public Callback onMaxInventoryReachedCB;

		bool m_FirstInitComplete;

		OnboardingSequence m_CurrentSequence;
		
		public OnboardingSequence currentSequence { get { return m_CurrentSequence; }}
		
		/// <summary>
		/// Fails only when a different sequence already holds the slot; setting the same sequence
		/// again succeeds.
		/// </summary>
		public bool SetCurrentSequence( OnboardingSequence sequence )
		{
			if ( currentSequence != null && currentSequence != sequence )
			{
				return false;
			}			
			
			m_CurrentSequence = sequence;
			
			return true;
		}
		
		/// <summary>
		/// Only the holder can clear the slot; calls from other sequences are ignored.
		/// </summary>
		public void ClearCurrentSequence( OnboardingSequence clearingSequence )
		{
			if ( clearingSequence == currentSequence )
			{
				m_CurrentSequence = null;
			}
		}
		
		CurrencyModel m_CurrencyModel
		{
			get
			{
				return m_DataContainer.currencyModel;
			}
		}
		
		HeroModel m_MainHeroModel
		{
			get
			{
				return m_DataContainer.heroModel;
			}
		}

		List<SkillModel> m_SkillModelList
		{
			get
			{
				return m_DataContainer.skillModelList;
			}
		}

		List<SidekickModel> m_SidekickModelList
		{
			get
			{
				return m_DataContainer.sidekickModelList;
			}
		}

		ProgressionModel m_ProgressionModel
		{
			get
			{
				return m_DataContainer.progressionModel;
			}
		}

		
		List<ConsumableModel> m_ConsumableModelList
		{
			get
			{
				return m_DataContainer.consumableModelList;
			}
		}
		
		RewindMenuModel m_RewindMenuModel
		{
			get
			{
				return m_DataContainer.rewindMenuModel;
			}
		}
		
		List<PerkModel> m_PerkModelList
		{
			get
			{
				return m_DataContainer.perkModelList;
			}
		}


		public OnboardingModel(DataContainer dCont, PersistentData persistentData, ViewUpdateEvents updateEvents )
		{
			m_DataContainer = dCont;
			m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;

			m_SequenceQueues = new List<Queue<OnboardingSequence>>();

			// Subscribed before Init runs; until then the queue list is empty and the check does
			// nothing.
			m_DataContainer.onModelUpdate += UpdateModel;

			m_FirstInitComplete = false;
		}

		public void Init()
		{
			// A second call returns here, so the queues are never built twice.
			if ( m_FirstInitComplete )
			{
				return;
			}

			// Queues are filled by position, so each Add must come before the Enqueue calls on its
			// index.
			m_SequenceQueues.Add(new Queue<OnboardingSequence>());
			m_SequenceQueues[0].Enqueue( new IdleGoldSequence(m_DataContainer, m_PersistentData, "idle_gold_sequence_") );

			m_SequenceQueues.Add(new Queue<OnboardingSequence>());
			m_SequenceQueues[1].Enqueue( new StartTappingOnboardingSequence(m_DataContainer, m_PersistentData, "start_tapping_sequence_"));
			m_SequenceQueues[1].Enqueue( new UpgradeMainHeroSequence(m_DataContainer, m_PersistentData, "update_main_hero_sequence_"));
			m_SequenceQueues[1].Enqueue( new QuickBuyMainHeroSequence(m_DataContainer, m_PersistentData, "quickbuy_main_hero_sequence_"));
			m_SequenceQueues[1].Enqueue( new PurchaseSidekickSequence(m_DataContainer, m_PersistentData, "purchase_first_sidekick_sequence_"));
			m_SequenceQueues[1].Enqueue( new QuickBuySidekickSequence(m_DataContainer, m_PersistentData, "quickbuy_sidekick_sequence_"));
			m_SequenceQueues[1].Enqueue( new PurchasePlayerSkillSequence(m_DataContainer, m_PersistentData, "purchase_hero_skill_sequence_"));
			m_SequenceQueues[1].Enqueue( new FirstEncoreSequence(m_DataContainer, m_PersistentData, "first_encore_sequence_"));
			m_SequenceQueues[1].Enqueue( new BonusMultiplierSequence( m_DataContainer, m_PersistentData, "bonus_multiplier_sequence_") );

			m_SequenceQueues.Add(new Queue<OnboardingSequence>());
			m_SequenceQueues[2].Enqueue( new FailBossSequence(m_DataContainer, m_PersistentData, "fail_boss_sequence_"));
			m_SequenceQueues[2].Enqueue( new SidekickBurnoutSequence(m_DataContainer, m_PersistentData, "sidekick_burnout_sequence_"));


			//Consumables
			m_SequenceQueues.Add(new Queue<OnboardingSequence>());
			m_SequenceQueues[3].Enqueue( new ConsumablesSequence( m_DataContainer, m_PersistentData, "consumables_sequence_" ) );
			m_SequenceQueues[3].Enqueue( new MaxInventorySequence( m_DataContainer, m_PersistentData, "max_inventorty_sequence_" ) );

			m_SequenceQueues.Add(new Queue<OnboardingSequence>());
			m_SequenceQueues[4].Enqueue( new RateGameSequence(m_DataContainer, m_PersistentData, "rate_game_sequence_" ) );

			foreach (Queue<OnboardingSequence> seq in m_SequenceQueues )
			{
				// Leading sequences already complete are dropped without being activated.
				while( seq.Count > 0 && seq.Peek().isComplete )
				{
					seq.Dequeue();
				}

				if ( seq.Count > 0 )
				{
					seq.Peek().Activate();
				}
			}

			CheckOnboardingCondition();

			m_FirstInitComplete = true;
		}
		
		void UpdateModel()
		{
			CheckOnboardingCondition();
		}

		void CheckOnboardingCondition()
		{
			foreach ( Queue<OnboardingSequence> seq in m_SequenceQueues )
			{
				// Several sequences can leave one queue in a single check when each new head's
				// conditions already hold.
				while ( seq.Count > 0 && seq.Peek().CheckOnboardingConditions() )
				{
					seq.Dequeue();

					// A head that is already complete is not activated but stays until its own
					// condition check removes it.
					if (seq.Count > 0 && !seq.Peek().isComplete)
					{
						seq.Peek().Activate();
					}
				}
			}
		}

		/// <summary>
		/// Events from anything but the current holder, or sent while no sequence holds the slot,
		/// are dropped.
		/// </summary>
		public void SendOnboardingEvent( EOnboardingSequenceLabel label, OnboardingSequence sourceSequence )
		{
			if ( currentSequence == null )
			{
				return;
			}

			if ( currentSequence != sourceSequence )
			{
				return;
			}

			if ( outgoingEvent != null )
			{
				m_UpdateEvents.AddEvent(() => { outgoingEvent(label); } );
			}
		}
	}
}
