namespace BelroLix.Domain
{
	/// <summary>
	/// The write state of one saved record: changes mark it dirty, and a flush writes it through the
	/// flusher once per change. With auto-update on, each change is written at once.
	/// </summary>
	public class PersistentDataState
	{
		public delegate void FlushDelegate();

		private FlushDelegate m_Flusher;
		private bool m_Dirty;

		public bool autoUpdate { get; set; }

		public PersistentDataState(FlushDelegate flusher, bool autoUpdate)
		{
			m_Flusher = flusher;
			this.autoUpdate = autoUpdate;
		}

		/// <summary>
		/// Writes the record when it changed since its last write.
		/// </summary>
		public void Flush()
		{
			if (m_Dirty)
			{
				m_Dirty = false;
				m_Flusher();
			}
		}

		internal void SetDirty()
		{
			m_Dirty = true;
			if (autoUpdate)
			{
				Flush();
			}
		}
	}
}
