/*
 * Reads and writes the player's audio and notification options through persistent data, each under
 * its own key with a default used when nothing is stored, and exposes two callbacks for views.
 * Hiding the menu is queued on the view update events, while a notification change fires its
 * callback at once from the setter.
 */
using UnityEngine;
using UnityEngine.UI;
using BelroLix.Domain;
using BelroLix.Houston.DataModel;
using Scripts;

namespace UI.Models
{
	public class OptionsModel
	{
		private PersistentData m_PersistentData;
		private ViewUpdateEvents m_UpdateEvents;

		private string guitarVolumeKey = "guitar_volume_option_key";
		private string bandVolumeKey = "band_volume_option_key";
		private string sidekickVolumeKey = "sidekick_volume_option_key";
		private string notificationsKey = "notifications_option_key";

		public OptionsModel( PersistentData persistentData, ViewUpdateEvents updateEvents )
		{
			m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;
		}

		/// <summary>
		/// When no value is stored, the defaults are 1 for guitar, 0.75 for band and 0.5 for
		/// sidekick.
		/// </summary>
		public float guitarVolume
		{
			get{ return m_PersistentData.GetValue( guitarVolumeKey, 1f ); }
			set{ m_PersistentData.SetValue( guitarVolumeKey, value ); }
		}

		public float bandVolume
		{
			get{ return m_PersistentData.GetValue( bandVolumeKey, .75f ); }
			set{ m_PersistentData.SetValue( bandVolumeKey, value ); }
		}

		public float sidekickVolume
		{
			get{ return m_PersistentData.GetValue( sidekickVolumeKey, .5f ); }
			set{ m_PersistentData.SetValue( sidekickVolumeKey, value ); }
		}

		public bool notificationsEnabled
		{
			get{ return m_PersistentData.GetValue( notificationsKey, true ); }
			set
			{
				m_PersistentData.SetValue( notificationsKey, value );
				NotificationChange();
			}
		}

		public delegate void MenuEvent();
		public MenuEvent onHideMenu;
		public delegate void OnNotificationChanged();
		public OnNotificationChanged onNotificationChange;

		public void HideMenu()
		{
			if( onHideMenu != null )
			{
				// The null check runs now, but onHideMenu is read again when the queued action
				// runs.
				m_UpdateEvents.AddEvent( () => { onHideMenu(); } );
			}
		}

		public void NotificationChange()
		{
			if( onNotificationChange != null )
			{
				onNotificationChange();
			}
		}
	}
}
