using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts
{
	/// <summary>
	/// Queue of the view updates the models raise. They run together once per frame, after the
	/// gameplay logic of that frame, so a view hears of a model change on the frame it happened.
	/// </summary>
	public class ViewUpdateEvents : MonoBehaviour
	{
		private Queue<Action> m_Events = new Queue<Action>();

		public void AddEvent(Action updateEvent)
		{
			m_Events.Enqueue(updateEvent);
		}

		/// <summary>
		/// Runs only the events queued before this pass; events a handler queues wait for the next
		/// frame, so handlers that keep raising each other cannot stall a frame.
		/// </summary>
		private void LateUpdate()
		{
			int count = m_Events.Count;
			for (int i = 0; i < count; ++i)
			{
				m_Events.Dequeue()();
			}
		}
	}
}
