using System;
using System.Collections;
using System.Collections.Generic;


namespace HfxString
{
	/// <summary>
	/// A view of Count elements of Array starting at Offset: a System.ArraySegment with the segment
	/// factory the HfxString helpers take.
	/// </summary>
	public struct Subarray<T> : IReadOnlyList<T>
	{
		private ArraySegment<T> m_segment;
		
		
		public Subarray(T[] array, int offset, int count)
		{
			m_segment = new ArraySegment<T>(array, offset, count);
		}
		
		
		public T[] Array { get { return m_segment.Array; } }
		public int Offset { get { return m_segment.Offset; } }
		public int Count { get { return m_segment.Count; } }
		
		public T this[int index] { get { return m_segment[index]; } }
		
		
		/// <summary>
		/// start is counted from the start of source.
		/// </summary>
		public static Subarray<T> CreateSegment(Subarray<T> source, int start, int count)
		{
			return new Subarray<T>(source.Array, source.Offset + start, count);
		}
		
		
		public IEnumerator<T> GetEnumerator()
		{
			return ((IEnumerable<T>)m_segment).GetEnumerator();
		}
		
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
