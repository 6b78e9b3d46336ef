/*
 * Lets the sidekick UI ask to show one sidekick's info or to close the menu. Each request is
 * queued on the shared ViewUpdateEvents instead of being raised at once.
 */
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// The info panel of one sidekick, opened from the sidekick menu.
	/// </summary>
	public class SideKickInfoModel
	{
		public delegate void OnShowSideKickInfoEvent(int sidekickID);
		public delegate void OnCloseMenu();
		public OnShowSideKickInfoEvent onShowSideKickInfoEvent;
		public OnCloseMenu onCloseMenu;

		private ViewUpdateEvents m_UpdateEvents;

		public SideKickInfoModel(ViewUpdateEvents updateEvents)
		{
			m_UpdateEvents = updateEvents;
		}

		public void ShowSideKickInfo(int sidekickID)
		{
			// The listener is checked when the request is queued, so with no listener nothing is
			// queued at all.
			if (onShowSideKickInfoEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { onShowSideKickInfoEvent(sidekickID); });
			}
		}

		public void CloseMenu()
		{
			if (onCloseMenu != null)
			{
				m_UpdateEvents.AddEvent(() => { onCloseMenu(); });
			}
		}
	}
}
