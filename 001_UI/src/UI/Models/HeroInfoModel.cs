using BelroLix.Domain;
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// The hero customisation screen: opening, closing, and the outfit tab shown (0 body, 1 guitar,
	/// 2 bandana), which is saved so the screen reopens on the same tab.
	/// </summary>
	public class HeroInfoModel
	{
		public delegate void OnMenuEvent();
		public delegate void OnCategoryChangedEvent(int category);
		public OnMenuEvent onShowHeroInfoEvent;
		public OnMenuEvent onCloseMenuEvent;
		public OnCategoryChangedEvent onCategoryChanged;

		private const string k_CurrentCategoryKey = "current_category";

		private ViewUpdateEvents m_UpdateEvents;
		private PersistentData m_PersistentData;

		public HeroInfoModel(DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData)
		{
			m_UpdateEvents = updateEvents;
			m_PersistentData = persistentData;
		}

		public int currentCategory
		{
			get { return m_PersistentData.GetValue(k_CurrentCategoryKey, 0); }
			set
			{
				m_PersistentData.SetValue(k_CurrentCategoryKey, value);
				if (onCategoryChanged != null)
				{
					m_UpdateEvents.AddEvent(() => { onCategoryChanged(value); });
				}
			}
		}

		public void ShowHeroInfo()
		{
			if (onShowHeroInfoEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { onShowHeroInfoEvent(); });
			}
		}

		/// <summary>
		/// Raised even when already closed, so a menu hide always hides the screen too.
		/// </summary>
		public void CloseMenu()
		{
			if (onCloseMenuEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { onCloseMenuEvent(); });
			}
		}
	}
}
