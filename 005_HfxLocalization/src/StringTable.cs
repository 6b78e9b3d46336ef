/*
 * Maps integer IDs to strings using two parallel arrays kept sorted by ID with no duplicates, so
 * GetItem can binary search them. AddItems only stages new pairs; they become visible after
 * FinishAdding, which sorts the staged list, keeps the last pair for each repeated ID, grows the
 * arrays and merges the list in. A staged pair whose ID already exists replaces that string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HfxLocalization.Internal;
using HfxString;
using MoveList = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>;


namespace HfxLocalization
{
	public class StringTable : IEnumerable<int>
	{
		private const int k_invalidId = int.MinValue;
		
		/// <summary>
		/// Only the first m_count slots are in use, and m_ids[i] belongs with m_strings[i].
		/// </summary>
		int[] m_ids;
		string[] m_strings;
		int m_count;
		int m_capacity;
		MoveList m_addItemList;
		
		public StringTable(int capacity = 0)
		{
			m_capacity = capacity;
			m_count = 0;
			m_ids = new int[m_capacity];
			m_strings = new string[m_capacity];
			m_addItemList = new List<KeyValuePair<int, string>>(capacity);
			InvalidateCache();
		}
		
		
		private static readonly IdComparer m_idComparer = new IdComparer();
		
		
		private void InvalidateCache()
		{
		}
		
		
		public string GetItem(int id)
		{
			int i = Array.BinarySearch(m_ids, 0, m_count, id);
			return i < 0 ? null : m_strings[i];
		}
		
		
		public void AddItems(ICollection<KeyValuePair<int, string>> collection)
		{
			m_addItemList.AddRange(collection);
		}
		
		
		/// <summary>
		/// For staged keys 3a, 1x, 3b, the insertion sort gives 1x, 3a. Then 3b overwrites 3a in
		/// the same slot and leaves a stale copy at the end, so the list trims to 1x, 3b.
		/// </summary>
		public void FinishAdding()
		{
			int numRepeatedIds = 0;
			// The list is mostly sorted, except that items added later override items with the same ID.
			// The underlying table needs to be strictly sorted with no duplicates, so we sort the list here.
			// We assume that new items come mostly in order.
			for(int i = 1; i < m_addItemList.Count; ++i)
			{
				KeyValuePair<int, string> addItem = m_addItemList[i];
				int hole = (i - numRepeatedIds);
				// Stops at the first slot whose left neighbour has a smaller key, so an equal key
				// in that slot is the duplicate.
				while(hole > 0 && addItem.Key <= m_addItemList[hole - 1].Key)
				{
					--hole;
				}
				
				if(addItem.Key != m_addItemList[hole].Key)
				{
					// No collision
					for(int j = (i - numRepeatedIds); j > hole; --j)
					{
						m_addItemList[j] = m_addItemList[j - 1];
					}
				}
				else
				{
					// Item with same ID already exists!
					if(hole != (i - numRepeatedIds))
					{
						++numRepeatedIds;
					}
				}
				
				m_addItemList[hole] = addItem;
			}
			
			// Trim removed items from list
			m_addItemList.RemoveRange(m_addItemList.Count - numRepeatedIds, numRepeatedIds);
			
			// The staged count is an upper bound, because staged IDs already in the table take no
			// new slot.
			EnsureCapacity(m_addItemList.Count);
			MergeNewItems();
			m_addItemList.Clear();
			InvalidateCache();
		}
		
		
		public void Clear()
		{
			m_addItemList.Clear();
			InvalidateCache();
			m_count = 0;
		}
		
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		
		public IEnumerator<int> GetEnumerator()
		{
			for(int i = 0; i < m_count; ++i)
			{
				yield return m_ids[i];
			}
		}
		
		
		/// <summary>
		/// Grows both arrays to exactly the needed size and copies the used prefix; existing spare
		/// capacity is reused.
		/// </summary>
		private void EnsureCapacity(int amountToAdd)
		{
			if(m_capacity < m_count + amountToAdd)
			{
				m_capacity = m_count + amountToAdd;
				int[] oldIds = m_ids;
				m_ids = new int[m_capacity];
				Array.Copy(oldIds, m_ids, m_count);
				oldIds = null;
				string[] oldStrings = m_strings;
				m_strings = new string[m_capacity];
				Array.Copy(oldStrings, m_strings, m_count);
			}
		}
		
		
		/// <summary>
		/// Because the staged list is sorted, each binary search starts at the last target. E.g.
		/// with ids 10, 20 and staged 5, 6, 15, 20: 5 and 6 both precede 10, so they go in as one
		/// run, giving 5, 6, 10, 20; 15 goes in before 20; the staged 20 replaces the string of the
		/// existing 20.
		/// </summary>
		private void MergeNewItems()
		{
			int addListIndex = 0;
			int lastTargetIndex = 0;
			MoveList addItemList = m_addItemList;
			int[] oldIds = m_ids;
			while(addListIndex < addItemList.Count)
			{
				int targetIndex = Array.BinarySearch(oldIds, lastTargetIndex, m_count - lastTargetIndex, addItemList[addListIndex].Key);
				int numToInsert;
				if(targetIndex >= 0)
				{
					// Item with this ID already exists, just override the value.
					m_strings[targetIndex] = addItemList[addListIndex].Value;
					++addListIndex;
					lastTargetIndex = targetIndex;
				}
				else
				{
					targetIndex = ~targetIndex;
					lastTargetIndex = targetIndex;
					// Insert the sequence starting with addItemList[addListIndex]
					numToInsert = 1;
					if(targetIndex == m_count || addItemList[addItemList.Count - 1].Key < oldIds[targetIndex])
					{
						numToInsert = addItemList.Count - addListIndex;
					}
					else
					{
						while(addListIndex + numToInsert < addItemList.Count && addItemList[addListIndex + numToInsert].Key < oldIds[targetIndex])
						{
							++numToInsert;
						}
					}
					
					// Move items down to make room for insert
					if(targetIndex != m_count)
					{
						// oldIds is m_ids here, so the tail shifts in place; Array.Copy handles
						// the overlapping ranges.
						Array.Copy(oldIds, targetIndex, oldIds, targetIndex + numToInsert, m_count - targetIndex);
						Array.Copy(m_strings, targetIndex, m_strings, targetIndex + numToInsert, m_count - targetIndex);
					}
					
					// Copy items to target
					for(int i = numToInsert - 1; i >= 0; --i)
					{
						m_ids[targetIndex + i] = addItemList[addListIndex + i].Key;
						m_strings[targetIndex + i] = addItemList[addListIndex + i].Value;
					}
					m_count += numToInsert;
					addListIndex += numToInsert;
				}
			}
		}
	}
}
