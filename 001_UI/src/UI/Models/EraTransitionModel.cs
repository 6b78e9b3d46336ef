using Scripts;

namespace UI.Models
{
	/// <summary>
	/// Announces the start of an era, or of a daily challenge's venue, so the transition screen
	/// shows its name.
	/// </summary>
	public class EraTransitionModel
	{
		public delegate void OnTriggerEraTransition(string eraName);
		public OnTriggerEraTransition onTriggerEraTransition;

		private ViewUpdateEvents m_UpdateEvents;

		public EraTransitionModel(ViewUpdateEvents updateEvents)
		{
			m_UpdateEvents = updateEvents;
		}

		public void TriggerEraTransition(string eraName)
		{
			if (onTriggerEraTransition != null)
			{
				m_UpdateEvents.AddEvent(() => { onTriggerEraTransition(eraName); });
			}
		}
	}
}
