// Stand-in for the native online SDK behind 002_part's MSDK.cs: notifications. Local
// notifications are kept in a list (created, filled, scheduled, cancelled); the callback the game
// registers is kept, and the host or a test delivers a notification's payload through
// StandIn_DeliverNotification.
using System;
using System.Collections.Generic;

public partial class MSDK
{
	/// <summary>
	/// One local notification as the SDK keeps it.
	/// </summary>
	public class StandIn_LocalNotification
	{
		public uint id;
		public string title;
		public string body;
		public string icon;
		public uint fireTime;
		public bool scheduled;
		public Dictionary<string, string> keyValues = new Dictionary<string, string>();
	}

	private static List<StandIn_LocalNotification> s_LocalNotifications = new List<StandIn_LocalNotification>();
	private static uint s_LastNotificationId;
	private static bool s_NotificationsRegistered;
	private static bool s_PushRegistered;
	private static Notification_Callback s_NotificationCallback;

	/// <summary>
	/// The local notifications the SDK holds, scheduled or not.
	/// </summary>
	public static List<StandIn_LocalNotification> StandIn_LocalNotifications()
	{
		return new List<StandIn_LocalNotification>(s_LocalNotifications);
	}

	/// <summary>
	/// Delivers a notification payload (JSON) to the registered callback, as the SDK does when the
	/// player opens the game from a notification. False when no callback is registered.
	/// </summary>
	public static bool StandIn_DeliverNotification(string payload, int index = 0)
	{
		if (s_NotificationCallback == null)
		{
			return false;
		}
		s_NotificationCallback(payload, index);
		return true;
	}

	public static void Notification_RegisterCallback(Notification_Callback callback)
	{
		s_NotificationCallback = callback;
	}

	public static void Notification_Register()
	{
		s_NotificationsRegistered = true;
	}

	public static void Notification_RegisterForPush()
	{
		s_PushRegistered = true;
	}

	public static int Notification_IsRegisteredForPush()
	{
		return s_PushRegistered ? 1 : 0;
	}

	public static msdk_LocalNotification Notification_CreateLocalNotification()
	{
		StandIn_LocalNotification notification = new StandIn_LocalNotification();
		notification.id = ++s_LastNotificationId;
		s_LocalNotifications.Add(notification);
		msdk_LocalNotification handle = new msdk_LocalNotification();
		handle.id = notification.id;
		return handle;
	}

	public static void Notification_SetBody(msdk_LocalNotification handle, string body)
	{
		Edit(handle, notification => notification.body = body);
	}

	public static void Notification_SetTitle(msdk_LocalNotification handle, string title)
	{
		Edit(handle, notification => notification.title = title);
	}

	public static void Notification_SetIcon(msdk_LocalNotification handle, string icon)
	{
		Edit(handle, notification => notification.icon = icon);
	}

	/// <summary>
	/// Seconds from scheduling until the notification fires.
	/// </summary>
	public static void Notification_SetFireTime(msdk_LocalNotification handle, uint seconds)
	{
		Edit(handle, notification => notification.fireTime = seconds);
	}

	public static void Notification_AddKeyValue(msdk_LocalNotification handle, string key, string value)
	{
		Edit(handle, notification => notification.keyValues[key] = value);
	}

	/// <summary>
	/// Only a game registered for notifications can schedule them.
	/// </summary>
	public static void Notification_ScheduleLocal(msdk_LocalNotification handle)
	{
		Edit(handle, notification => notification.scheduled = s_NotificationsRegistered);
	}

	public static void Notification_CancelLocal(msdk_LocalNotification handle)
	{
		Edit(handle, notification => notification.scheduled = false);
	}

	/// <summary>
	/// Forgets the notification; its handle no longer refers to anything.
	/// </summary>
	public static void Notification_ReleaseLocal(msdk_LocalNotification handle)
	{
		s_LocalNotifications.RemoveAll(notification => notification.id == handle.id);
	}

	public static void Notification_CancelAllLocalNotifications()
	{
		s_LocalNotifications.ForEach(notification => notification.scheduled = false);
	}

	/// <summary>
	/// The notification's body, or null for a handle that refers to none.
	/// </summary>
	public static string Notification_GetBody(msdk_LocalNotification handle)
	{
		StandIn_LocalNotification found = s_LocalNotifications.Find(notification => notification.id == handle.id);
		return found == null ? null : found.body;
	}

	private static void Edit(msdk_LocalNotification handle, Action<StandIn_LocalNotification> edit)
	{
		StandIn_LocalNotification found = s_LocalNotifications.Find(notification => notification.id == handle.id);
		if (found != null)
		{
			edit(found);
		}
	}
}
