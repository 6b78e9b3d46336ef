using Scripts;

namespace UI.Models
{
	/// <summary>
	/// The popup that announces a buff (skill, consumable, burnout); the view shows the latest
	/// message until it is hidden.
	/// </summary>
	public class BuffPopupModel
	{
		public delegate void OnShowPopup(string message, string abilityName);
		public delegate void OnHidePopup();
		public OnShowPopup onShowPopup;
		public OnHidePopup onHidePopup;

		private ViewUpdateEvents m_UpdateEvents;

		public BuffPopupModel(ViewUpdateEvents updateEvents)
		{
			m_UpdateEvents = updateEvents;
		}

		public void ShowPopup(string message, string abilityName)
		{
			if (onShowPopup != null)
			{
				m_UpdateEvents.AddEvent(() => { onShowPopup(message, abilityName); });
			}
		}

		public void HidePopup()
		{
			if (onHidePopup != null)
			{
				m_UpdateEvents.AddEvent(() => { onHidePopup(); });
			}
		}
	}
}
