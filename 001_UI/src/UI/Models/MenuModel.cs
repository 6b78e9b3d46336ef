/*
 * Tracks whether the menu is shown and which purchase denomination is selected, queuing a listener
 * event on the shared update queue for each change. The denomination is stored persistently and
 * cycles one, ten, hundred, max and back; each step refreshes the sidekick and hero models before
 * its event is queued.
 */
using Scripts;
using BelroLix.Domain;
using Data;

namespace UI.Models
{
	public class MenuModel
	{
		public delegate void MenuToggleEvent(bool show);
		public delegate void OnMenuClosedEvent();
		public delegate void DenominationChangedEvent();
		public MenuToggleEvent onMenuToggleEvent;
		public OnMenuClosedEvent onMenuClosedEvent;
		public DenominationChangedEvent onDenominationChanged;

		protected ViewUpdateEvents m_UpdateEvents;
		protected DataContainer m_DataContainer;
		protected PersistentData m_PersistentData;

		string m_DenominationKey = "Denomination_Key";

		public enum EDenomination
		{
			one = 1,
			ten = 10,
			hundred = 100,
			max = 999,
		}

		public MenuModel( DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData)
		{
			m_PersistentData = persistentData;
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
		}

		public bool menuVisible
		{
			get; private set;
		}
		
		public bool GetVisible()
		{
			return menuVisible;
		}

		public void ShowMenu()
		{
			menuVisible = true;
			
			if (onMenuToggleEvent != null)
			{
				m_UpdateEvents.AddEvent(() => {onMenuToggleEvent(true);} );
			}
		}
		
		/// <summary>
		/// Telemetry for store visits.
		/// </summary>
		public void IncrementShopVisits()
		{
			m_DataContainer.telemetryModel.storeVisits += 1;
		}

		/// <summary>
		/// Queues the closed event and then, through HideMenu, a hide toggle, so closing raises
		/// both in that order.
		/// </summary>
		public void CloseMenu()
		{
			menuVisible = false;
			
			if ( onMenuClosedEvent != null )
			{
				m_UpdateEvents.AddEvent(()=> {onMenuClosedEvent();} );
			}
			HideMenu();
		}
		
		public void HideMenu()
		{
			menuVisible = false;
			
			if (onMenuToggleEvent != null)
			{
				m_UpdateEvents.AddEvent(()=> {onMenuToggleEvent(false);});
			}
		}
		
		/// <summary>
		/// Chooses by menuVisible, which only this class can change.
		/// </summary>
		public void ToggleMenu()
		{
			if (menuVisible)
			{
				HideMenu();
			}
			else
			{
				ShowMenu();
			}
		}

		private EDenomination m_Denomination
		{
			get
			{
				// Reads as one until a value is stored.
				return (EDenomination) m_PersistentData.GetValue(m_DenominationKey, (int)EDenomination.one);
			}
			
			set
			{
				m_PersistentData.SetValue(m_DenominationKey, (int)value);
			}
		}

		public EDenomination denomination
		{
			get
			{
				return m_Denomination;
			}
		}
		
		public void NextDenomination()
		{
			// A stored value outside these four matches no case and stays as it is, while the
			// refreshes and event below still run.
			switch ( m_Denomination )
			{
			case EDenomination.one:
				m_Denomination = EDenomination.ten;
				break;
			case EDenomination.ten:
				m_Denomination = EDenomination.hundred;
				break;
			case EDenomination.hundred:
				m_Denomination = EDenomination.max;
				break;
			case EDenomination.max:
				m_Denomination = EDenomination.one;
				break;
			}

			m_DataContainer.sidekickMenuModel.UpdateSidekicks();
			m_DataContainer.heroModel.UpdateModel();

			if (onDenominationChanged != null)
			{
				m_UpdateEvents.AddEvent(()=> { onDenominationChanged(); });
			}
		}
	}
}
