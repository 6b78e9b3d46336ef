/*
 * Keeps a small consumable inventory whose slots live in persistent storage: each slot key holds
 * an index into the container's consumable data list, with -1 meaning empty, and the slot count is
 * stored under its own key. AddConsumable takes the first empty slot or, when none is free, uses
 * the item at once; UseItem applies the slotted item, records telemetry and clears the slot.
 * Listeners are never called directly; each notification is wrapped in a closure and queued on the
 * shared update-event queue, and Init replays the stored state so a newly bound view matches it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Scripts;
using BelroLix.Domain;
using Data;

namespace UI.Models
{
	public class InventoryModel
	{
		private string m_KeyInventorySlot = "inventory_slot_";
		private string m_KeyMaxSlots = "max_slots";

		/// <summary>
		/// -1 is both the stored value for an empty slot and AddConsumable's "no space" return
		/// value.
		/// </summary>
		private enum EConsumableFetchResult
		{
			EmptySlot = -1
		}
		
		public delegate void InventoryCallback(int index);
		public delegate void OnMaxConsummableSlotChanged(int slots);
		public InventoryCallback onInventoryItemUsed;
		public InventoryCallback onInventoryItemAdded;
		public InventoryCallback onInventoryShowAddedItem;
		public InventoryCallback onClearInventorySlot;
		public OnMaxConsummableSlotChanged onMaxConsummableSlotChanged;

		DataContainer m_DataContainer;
		ViewUpdateEvents m_UpdateEvents;
		PersistentData m_PersistentData;

		public InventoryModel(DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData)
		{
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
			m_PersistentData = persistentData;
		}

		List<ConsumableData> m_ConsumableDataList
		{
			get
			{
				return m_DataContainer.consumableData;
			}
		}

		List<ConsumableModel> m_ConsumableModelList
		{
			get
			{
				return m_DataContainer.consumableModelList;
			}
		}

		StatTrackingModel m_StatTrackingModel
		{
			get
			{
				return m_DataContainer.statTrackingModel;
			}
		}



		/// <summary>
		/// Returns null for an index at or past maxSlots, for an empty slot, and for a stored index
		/// outside the data list; a stored 3 with a list of 3 entries reads as empty.
		/// </summary>
		public ConsumableData GetConsumableInSlot( int index )
		{
			if ( index >= maxSlots )
			{
				return null;
			}
			
			int consumableIndex = m_PersistentData.GetValue( m_KeyInventorySlot+index.ToString(), (int)EConsumableFetchResult.EmptySlot );
			
			if ( consumableIndex == (int)EConsumableFetchResult.EmptySlot )
			{
				return null;
			}
			else if ( consumableIndex >= 0 && consumableIndex < m_ConsumableDataList.Count )
			{
				return m_ConsumableDataList[consumableIndex];
			}

			return null;
		}

		public void Init()
		{
			for ( int i = 0; i < maxSlots; ++i )
			{
				// Copies the loop variable so each queued closure keeps its own slot number, since
				// the closures run later, after the loop has moved on.
				int slot = i;
				if ( GetConsumableInSlot(slot) != null )
				{
					//Raise all the slot events here
					if ( onInventoryItemAdded != null )
					{
						// The show-added event is nested here, so it is only queued when an
						// item-added listener is also set.
						m_UpdateEvents.AddEvent( () => {onInventoryItemAdded(slot);} );
						
						
						if ( onInventoryShowAddedItem != null )
						{
							m_UpdateEvents.AddEvent( () => {onInventoryShowAddedItem(slot);} );
						}
					}
				}
				else if ( onClearInventorySlot != null )
				{
					m_UpdateEvents.AddEvent(() => {onClearInventorySlot(slot);} );
				}
			}
			
			if (onMaxConsummableSlotChanged != null)
			{
				// maxSlots is read when the queued event runs, not when it is queued.
				m_UpdateEvents.AddEvent(()=> {onMaxConsummableSlotChanged(maxSlots);} );
			}
		}
		
		/// <summary>
		/// Passing null empties the slot; data not found in the consumable data list leaves the
		/// slot unchanged and raises nothing.
		/// </summary>
		private void SetConsumableInSlot( int index, ConsumableData data, bool activatableItem = true )
		{
			if ( index < 0 || index >= maxSlots )
			{
				return;
			}
			
			if ( data == null )
			{
				m_PersistentData.SetValue( m_KeyInventorySlot+index.ToString(), (int)EConsumableFetchResult.EmptySlot );
				
				if ( onClearInventorySlot != null )
				{
					m_UpdateEvents.AddEvent(()=> { onClearInventorySlot(index);} );
				}
				
				return;				
			}
			
			int dataIndex = m_ConsumableDataList.FindIndex( x=> x == data );
			
			if ( dataIndex >= 0 )
			{

				m_PersistentData.SetValue( m_KeyInventorySlot+index.ToString(), dataIndex );
				
				if ( onInventoryItemAdded != null )
				{
					m_UpdateEvents.AddEvent( ()=>{ onInventoryItemAdded(index);});
					
					if ( activatableItem && onInventoryShowAddedItem != null )
					{
						m_UpdateEvents.AddEvent( ()=>{ onInventoryShowAddedItem(index);});
					}
				}
			}
		}

		public int maxSlots
		{
			get
			{
				// Defaults to two slots until a value is stored. Lowering it does not clear the
				// higher slot keys; they read as empty until the count grows again.
				return m_PersistentData.GetValue( m_KeyMaxSlots, 2 );
			}
			
			set
			{
				m_PersistentData.SetValue( m_KeyMaxSlots, value );
				
				if (onMaxConsummableSlotChanged != null)
				{
					m_UpdateEvents.AddEvent(()=> {onMaxConsummableSlotChanged(value);} );
				}
			}
		}

		public void UseItem( int index )
		{
			ConsumableData c = GetConsumableInSlot( index );
			if ( c != null )
			{
				//Add telemetry for use counts
				for(int i = 0; i < m_DataContainer.consumableData.Count; i++)
				{
					// Counts the use against every data-list position whose name matches, keyed by
					// position in consumablesUsedOnBoss.
					if(c.name == m_DataContainer.consumableData[i].name)
					{
						m_DataContainer.telemetryModel.consumablesUsedOnBoss[i]++;
					}
				}

				m_ConsumableModelList.Find( x=> x.m_ConsumableData == c ).UseConsumable();
				// The slot is cleared before the used event is queued, so listeners get the clear
				// event first.
				RemoveConsumable( index );

				if ( onInventoryItemUsed != null )
				{
					m_UpdateEvents.AddEvent(() => {onInventoryItemUsed(index);} );
				}
			}
		}
		
		private void RemoveConsumable( int index )
		{
			SetConsumableInSlot( index, null );
		}
		
		public void ActivateConsumableInSlot( int index )
		{
			if ( index < 0 || index >= maxSlots )
			{
				return;
			}
			
			if ( null != GetConsumableInSlot( index ) )
			{
				if ( onInventoryShowAddedItem != null )
				{
					m_UpdateEvents.AddEvent( ()=>{ onInventoryShowAddedItem(index);});
				}
			}
		}

		/// <returns>Index of slot the consumable is added to, -1 for no space.</returns>
		public int AddConsumable( ConsumableData newConsumable, bool activate = true )
		{
			//telemetry
			
			m_StatTrackingModel[StatTrackingData.EStatType.consumableUsed]+= 1;
			//consumable effect type
			switch(newConsumable.m_Effect)
			{
			// Stat counters are bumped on every call, whether the item ends up in a slot or is
			// used at once; effects not listed here only count toward the general counter.
			case EConsumableEffect.GoldOnTap: 
				//telemetry
				m_StatTrackingModel[StatTrackingData.EStatType.consumableUsedGoldTap]+=1;
				break;
			case EConsumableEffect.InstantDeath: 
				//telemetry
				m_StatTrackingModel[StatTrackingData.EStatType.consumableUsedInstantBossKill]+=1;
				break;
			case EConsumableEffect.ExtraFleeceChance: 
				//telemetry
				m_StatTrackingModel[StatTrackingData.EStatType.consumableUsedExtraFleece]+=1;
				break;
			case EConsumableEffect.ResetCooldowns: 
				//telemetry
				m_StatTrackingModel[StatTrackingData.EStatType.consumableUsedResetCooldowns]+=1;
				break;
			case EConsumableEffect.TapDamageBoost: 
				//telemetry
				m_StatTrackingModel[StatTrackingData.EStatType.consumableUsedDamageMultiplier]+=1;
				break;
			}

			// Takes the first slot that reads as empty, so a slot holding an out-of-range index is
			// overwritten. Example: with 2 slots and slot 0 filled, the item goes to slot 1 and 1
			// is returned.
			for ( int i = 0; i < maxSlots; ++i )
			{
				if ( GetConsumableInSlot( i ) == null )
				{
					SetConsumableInSlot( i, newConsumable, activate );
					return i;
				}
			}
			
			// No room in inventory so give it to the player;
			m_ConsumableModelList.Find( x => x.m_ConsumableData == newConsumable ).UseConsumable();
			// With every slot full the consumable has already been used above, and -1 tells the
			// caller it was not stored.
			return (int)EConsumableFetchResult.EmptySlot;
		}
	}
}
