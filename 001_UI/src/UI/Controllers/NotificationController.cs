/*
 * Schedules local notifications for the idle ability, idle gold, new tournament, tournament end
 * and daily dungeon when the view raises suspend or quit, and cancels them when it raises resume.
 * Each created handle is kept in a field, or in the gold list, together with a flag, so the
 * matching cancel method releases only handles this controller created. On resume,
 * CheckForNotifications reads the callback message stored in the notification model and sends it
 * to a handler that opens the related popup or menu and usually clears the message and
 * callbackDetected. Scheduling happens only while notifications are enabled in options and push
 * registration reports nonzero.
 */
namespace UI.Controllers
{
    using Data;
    using HfxLocalization.UI;
    using System;
    using System.Collections.Generic;
    using UI.Views;
    using UI.Models;
    using UI;
    using UnityEngine;


    public class NotificationController
    {
        UI.Views.NotificationView m_MainView;
        DataContainer m_DataContainer;
        UI.Models.NotificationModel m_NotificationModel;

        /// <summary>
        /// One handle for each entry in the view's hour list whose predicted amount was positive.
        /// CancelAndDeleteGoldNotification empties it.
        /// </summary>
        List<MSDK.msdk_LocalNotification> m_IdleGoldNotifications = new List<MSDK.msdk_LocalNotification>();
        MSDK.msdk_LocalNotification m_IdleAbilityNotification = new MSDK.msdk_LocalNotification();
        /// <summary>
        /// True only between creating the ability handle and releasing it, so CancelLocal and
        /// ReleaseLocal run once for each created handle.
        /// </summary>
        bool m_AbilityNotifValid;

        MSDK.msdk_LocalNotification m_NewTournamentNotification = new MSDK.msdk_LocalNotification();
        MSDK.msdk_LocalNotification m_TournamentOverNotification = new MSDK.msdk_LocalNotification();
        MSDK.msdk_LocalNotification m_NewDailyDungeonNotification = new MSDK.msdk_LocalNotification();

        /// <summary>
        /// Each flag marks that its matching notification field holds a live handle. It is set when
        /// the handle is created and cleared by the matching cancel method.
        /// </summary>
        private bool newTournamentIsActive = false;
        private bool tournamentOverIsActive = false;
        private bool newDailyDungeonIsActive = false;
        public bool popupOpened = false;

        public NotificationController(DataContainer dataContainer, NotificationView view)
        {

            MSDK.Notification_Register();
            m_MainView = view;
            m_DataContainer = dataContainer;
            m_NotificationModel = dataContainer.notificationModel;
            // Any local notifications already pending are cancelled before the events are hooked,
            // so the first suspend starts from an empty schedule.
            MSDK.Notification_CancelAllLocalNotifications();
            ResetBadgeIconNumber();

            UnityEngine.Debug.Log("[RGTT] NotificationView " + view.gameObject.name);
            // On suspend the five Try methods run in the order they are subscribed here. Nothing
            // is cancelled first, because each Schedule method replaces its own earlier
            // notification.
            m_MainView.OnSuspend += TryIdleAbilityNotification;
            m_MainView.OnSuspend += TryIdleGoldNotification;
            m_MainView.OnSuspend += TryNewTournamentNotification;
            m_MainView.OnSuspend += TryTournamentOverNotification;
            m_MainView.OnSuspend += TryNewDailyDungeonNotification;
            m_MainView.OnQuit += OnQuit;
            // Handlers run in subscription order, so the callback is routed before the cancel
            // step. By then most handlers have cleared callbackDetected, which the daily dungeon
            // cancel step checks.
            m_MainView.OnResume += CheckForNotifications;
            m_MainView.OnResume += CancelandDeleteNotifications;
        }

        /// <summary>
        /// Any nonzero result from the MSDK call counts as registered. Every Try method checks this
        /// together with the options toggle.
        /// </summary>
        bool IsRegisteredForPush()
        {
            return MSDK.Notification_IsRegisteredForPush() != 0;
        }

        void ResetBadgeIconNumber()
        {
        }

        /// <summary>
        /// Cancelling everything first also removes notifications whose conditions no longer hold.
        /// Each Schedule method replaces its own notification only when it decides to schedule
        /// again, except the gold one, which always clears.
        /// </summary>
        void OnQuit()
        {
            UnityEngine.Debug.Log("[RGTT] Notification OnQuit");
            CancelandDeleteNotifications();
            TryIdleAbilityNotification();
            TryIdleGoldNotification();
            TryNewTournamentNotification();
            TryTournamentOverNotification();
            TryNewDailyDungeonNotification();

        }

        /// <summary>
        /// Acts only when callbackDetected is set. Matching is exact and case-sensitive. An unknown
        /// message clears only the flag and leaves the message text in the model.
        /// </summary>
        public void CheckForNotifications()
        {
            if (m_NotificationModel.callbackDetected)
            {
                UnityEngine.Debug.Log("[RGTT][CALL] checking notifications for: " + m_NotificationModel.callbackMessage);
                switch (m_NotificationModel.callbackMessage)
                {
                    case "update":
                        UpdateNotification();
                        break;
                    case "event":
                        EventNotification();
                        break;
                    case "shop":
                        ShopMenuNotification();
                        break;
                    // This handler can leave callbackDetected set when no boost is offered, so a
                    // later resume routes the same message again.
                    case "Idle Ability":
                        IdleAbilityNotification();
                        break;
                    case "New Tournament":
                        TournamentStartedNotification();
                        break;
                    case "Daily Dungeon":
                        DailyDungeonNotification();
                        break;
                    default:
                        m_NotificationModel.callbackDetected = false;
                        break;
                }
            }
        }

        /// <summary>
        /// These properties read the container on every access, so they return whichever model the
        /// container holds at that moment.
        /// </summary>
        TournamentData m_TournamentData => m_DataContainer.tournamentData;
        DailyDungeonCommonData m_DailyDungeonCommonData => m_DataContainer.dailyDungeonCommonData;
        IdleAbilityModel m_IdleAbilityModel => m_DataContainer.idleAbilityModel;
        AdModel m_AdModel => m_DataContainer.adModel;
        DailyDungeonModel m_DailyDungeonModel => m_DataContainer.dailyDungeonModel;
        ConsumableMenuModel m_ShopMenuModel => m_DataContainer.shopMenuModel;
        StatTrackingModel m_StatTrackingModel => m_DataContainer.statTrackingModel;
        TournamentModel m_TournamentModel => m_DataContainer.tournamentModel;
        OptionsModel m_OptionsModel => m_DataContainer.optionsModel;
        /// <summary>
        /// delay is the number of seconds from UtcNow to date, so date is compared as a UTC time.
        /// Example: a date 90.7 s ahead gives a fire time of 90 after the uint cast. A date at or
        /// before now schedules nothing and leaves any existing ability notification in place.
        /// </summary>
        private void ScheduleIdleAbilityNotification(DateTime date)
        {
            double delay = date.Subtract(DateTime.UtcNow).TotalSeconds;
            UnityEngine.Debug.Log("[RGTT] Notification TryIdleAbilityNotification - " + delay);

            if (delay > 0)
            {
                CancelAndDeleteIdleAbilityNotification();

                m_IdleAbilityNotification = MSDK.Notification_CreateLocalNotification();
                // The flag is set as soon as the handle exists, so
                // CancelAndDeleteIdleAbilityNotification can release it later.
                m_AbilityNotifValid = true;
                MSDK.Notification_SetBody(m_IdleAbilityNotification, m_MainView.idleAbilityNotificationMessage);
                MSDK.Notification_AddKeyValue(m_IdleAbilityNotification, "type", "Idle Ability");
                MSDK.Notification_SetFireTime(m_IdleAbilityNotification, (uint)delay);
                MSDK.Notification_SetTitle(m_IdleAbilityNotification, "Rock Gods Tap Tour");
                MSDK.Notification_SetIcon(m_IdleAbilityNotification, "icon_notification");
                MSDK.Notification_ScheduleLocal(m_IdleAbilityNotification);
            }
        }

        /// <summary>
        /// Always clears the earlier gold notifications, then schedules one for each configured
        /// hour offset. Example: offsets {2, 8} give fire times of 7200 s and 28800 s, each showing
        /// the amount predicted for that span. Offsets whose prediction is zero or less are
        /// skipped, so the list can hold fewer handles than there are offsets.
        /// </summary>
        void ScheduleIdleGoldNotification()
        {
            CancelAndDeleteGoldNotification();


            for (int i = 0; i < m_MainView.hoursUntilIdleGoldNotifications.Length; ++i)
            {
                TimeSpan time = TimeSpan.FromHours(m_MainView.hoursUntilIdleGoldNotifications[i]);
                double amount = m_DataContainer.idleFarmModel.PredictIdleCurrencyCollected(time);

                if (amount > 0)
                {
                    string message = m_MainView.idleGoldNotificationMessage;
                    // {X} is replaced by the formatted prediction. A message without that token is
                    // sent unchanged.
                    message = message.Replace("{X}", NumberStringGenerator.GetString(amount));

                    MSDK.msdk_LocalNotification notification = MSDK.Notification_CreateLocalNotification();
                    MSDK.Notification_SetBody(notification, message);
                    MSDK.Notification_SetFireTime(notification, (uint)time.TotalSeconds);
                    MSDK.Notification_AddKeyValue(notification, "type", "Gold");
                    MSDK.Notification_SetTitle(notification, "Rock Gods Tap Tour");
                    MSDK.Notification_SetIcon(notification, "icon_notification");
                    MSDK.Notification_ScheduleLocal(notification);

                    m_IdleGoldNotifications.Add(notification);
                }
            }
        }

        void ScheduleNewTournamentNotification()
        {
            // Schedules only once the highest gig reached is at least the tournament minimum and
            // one or more encores are recorded.
            if ((int)m_StatTrackingModel[StatTrackingData.EStatType.HighestGigReached] >= m_TournamentData.minGigToStart &&
                m_StatTrackingModel[StatTrackingData.EStatType.Encores] >= 1)
            {
                DateTime date = System.DateTime.Today;
                int delayDays = 7;

                // Finds the nearest upcoming tournament weekday, excluding today. For example, on
                // Wednesday (3) with Friday (5) listed, (5 - 3 + 7) % 7 = 2 days. If today is the
                // only day listed, delayDays stays at 7, the same weekday next week.
                for (int i = 0; i < m_TournamentData.tournamentDays.Count; ++i)
                {
                    int daysUntil = ((int)m_TournamentData.tournamentDays[i] - (int)date.DayOfWeek + 7) % 7;
                    if (m_TournamentData.tournamentDays[i] != date.DayOfWeek)
                        delayDays = Math.Min(delayDays, daysUntil);
                }

                // The notification fires at 00:00:01 local time on the target day, counted from
                // DateTime.Now. Example: Wednesday 20:00 with delayDays 2 gives Friday 00:00:01,
                // which is 100801 s ahead. If no tournament days are listed, delayDays stays at 7.
                DateTime newDate = new DateTime(date.Year, date.Month, date.Day, 0, 0, 1);
                TimeSpan timeToAdd = newDate.AddDays(delayDays) - System.DateTime.Now;

                // The earlier new-tournament handle is released before the field and flag are
                // overwritten below.
                CancelAndDeleteNewTournamentNotification();
                string message = TextLocalizationHelper.ExpandLocPlaceholders(m_MainView.newTournamentNotificationMessage);
                newTournamentIsActive = true;
                MSDK.msdk_LocalNotification notification = m_NewTournamentNotification = MSDK.Notification_CreateLocalNotification();
                MSDK.Notification_SetBody(notification, message);
                MSDK.Notification_AddKeyValue(notification, "type", "New Tournament");
                MSDK.Notification_SetFireTime(notification, (uint)(timeToAdd.TotalSeconds));
                MSDK.Notification_SetTitle(notification, "Rock Gods Tap Tour");
                MSDK.Notification_SetIcon(notification, "icon_notification");
                MSDK.Notification_ScheduleLocal(notification);
            }
        }

        void ScheduleTournamentEndedNotification()
        {

            if (m_TournamentModel.tournamentActive && m_TournamentModel.tournamentStartTime.AddDays(1).AddMinutes(5) > System.DateTime.UtcNow)
            {
                CancelAndDeleteFinishedTournamentNotification();
                // The end reminder fires one day and five minutes after the tournament start time,
                // measured against UtcNow; once that time has passed, none is scheduled.
                DateTime newDate = m_TournamentModel.tournamentStartTime.AddDays(1).AddMinutes(5);

                // Example: with a start at 10:00 and now at 20:00 on the same day, the end is
                // 10:05 the next day, giving a fire time of 50700 s.
                TimeSpan timeToAdd = newDate - System.DateTime.UtcNow;

                string message = TextLocalizationHelper.ExpandLocPlaceholders(m_MainView.endTournamentNotificationMessage);

                // The field and flag are set together so that
                // CancelAndDeleteFinishedTournamentNotification can release this handle.
                MSDK.msdk_LocalNotification notification = m_TournamentOverNotification = MSDK.Notification_CreateLocalNotification();
                tournamentOverIsActive = true;
                MSDK.Notification_SetBody(notification, message);
                MSDK.Notification_AddKeyValue(notification, "type", "Tournament Over");
                MSDK.Notification_SetFireTime(notification, (uint)(timeToAdd).TotalSeconds);
                MSDK.Notification_SetTitle(notification, "Rock Gods Tap Tour");
                MSDK.Notification_SetIcon(notification, "icon_notification");
                MSDK.Notification_ScheduleLocal(notification);
            }

        }

        void ScheduleNewDailyDungeonNotification()
        {
            // Schedules only while a daily dungeon has started and timeRemaining is positive. The
            // notification fires after timeRemaining seconds, with the fraction dropped by the
            // uint cast.
            if (m_DailyDungeonModel.dailyDungeonStarted)
            {
                TimeSpan timeToStart = TimeSpan.FromSeconds(m_DailyDungeonModel.timeRemaining.TotalSeconds);

                if (timeToStart > TimeSpan.FromSeconds(0))
                {
                    CancelAndDeleteDailyDungeonNotification();
                    string message = TextLocalizationHelper.ExpandLocPlaceholders(m_MainView.newDailyDungeonNotificationMessage);

                    MSDK.msdk_LocalNotification notification = m_NewDailyDungeonNotification = MSDK.Notification_CreateLocalNotification();
                    newDailyDungeonIsActive = true;

                    MSDK.Notification_SetBody(notification, message);
                    MSDK.Notification_AddKeyValue(notification, "type", "Daily Dungeon");
                    MSDK.Notification_SetFireTime(notification, (uint)(timeToStart.TotalSeconds));
                    MSDK.Notification_SetTitle(notification, "Rock Gods Tap Tour");
                    MSDK.Notification_SetIcon(notification, "icon_notification");
                    MSDK.Notification_ScheduleLocal(notification);
                }
            }
        }

        void TryIdleAbilityNotification()
        {
            // If the options toggle or the registration check is false, no notification is created
            // and existing ones are left untouched. The other Try methods follow the same rule.
            if (m_OptionsModel.notificationsEnabled && IsRegisteredForPush())
            {
                UnityEngine.Debug.Log("[RGTT] Notification TryIdleAbilityNotification");
                ScheduleIdleAbilityNotification(m_DataContainer.idleAbilityModel.timeBonusEnds);
            }
        }

        void TryIdleGoldNotification()
        {
            UnityEngine.Debug.Log("[RGTT] optionEnabled " + m_OptionsModel.notificationsEnabled + "is registered " + IsRegisteredForPush());
            if (m_OptionsModel.notificationsEnabled && IsRegisteredForPush())
            {
                UnityEngine.Debug.Log("[RGTT] Notification TryIdleGoldNotification");
                ScheduleIdleGoldNotification();
            }
        }

        void TryNewTournamentNotification()
        {
            UnityEngine.Debug.Log("[RGTT] optionEnabled " + m_OptionsModel.notificationsEnabled + "is registered " + IsRegisteredForPush());
            if (m_OptionsModel.notificationsEnabled && IsRegisteredForPush())
            {
                UnityEngine.Debug.Log("[RGTT] Notification TryNewTournamentNotification");
                ScheduleNewTournamentNotification();
            }
        }
        void TryTournamentOverNotification()
        {
            UnityEngine.Debug.Log("[RGTT] optionEnabled " + m_OptionsModel.notificationsEnabled + "is registered " + IsRegisteredForPush());
            if (m_OptionsModel.notificationsEnabled && IsRegisteredForPush())
            {
                UnityEngine.Debug.Log("[RGTT] Notification TryTournamentOverNotification");
                ScheduleTournamentEndedNotification();
            }
        }

        void TryNewDailyDungeonNotification()
        {
            UnityEngine.Debug.Log("[RGTT] optionEnabled " + m_OptionsModel.notificationsEnabled + "is registered " + IsRegisteredForPush());
            if (m_OptionsModel.notificationsEnabled && IsRegisteredForPush())
            {
                UnityEngine.Debug.Log("[RGTT] Notification TryNewDailyDungeonNotification");
                ScheduleNewDailyDungeonNotification();
            }
        }

        /// <summary>
        /// Releases every tracked handle first, so the flags and the gold list are reset. The
        /// cancel-all call then covers pending notifications that have no field here.
        /// </summary>
        void CancelandDeleteNotifications()
        {
            UnityEngine.Debug.Log("[RGTT] Notification CancelandDeleteNotifications");
            CancelAndDeleteGoldNotification();
            CancelAndDeleteIdleAbilityNotification();
            CancelAndDeleteNewTournamentNotification();
            CancelAndDeleteFinishedTournamentNotification();
            CancelAndDeleteDailyDungeonNotification();
            MSDK.Notification_CancelAllLocalNotifications();
        }

        void CancelAndDeleteGoldNotification()
        {
            // Each handle is cancelled and then released. The list is emptied afterwards so later
            // calls find nothing to release.
            for (int i = 0; i < m_IdleGoldNotifications.Count; ++i)
            {
                UnityEngine.Debug.Log("[RGTT] Notification CancelandDelete  " +
                    MSDK.Notification_GetBody(m_IdleGoldNotifications[i]));
                MSDK.Notification_CancelLocal(m_IdleGoldNotifications[i]);
                MSDK.Notification_ReleaseLocal(m_IdleGoldNotifications[i]);
            }
            m_IdleGoldNotifications.Clear();
        }

        void CancelAndDeleteIdleAbilityNotification()
        {
            if (m_AbilityNotifValid)
            {
                MSDK.Notification_CancelLocal(m_IdleAbilityNotification);
                MSDK.Notification_ReleaseLocal(m_IdleAbilityNotification);
                m_AbilityNotifValid = false;
            }

        }

        void CancelAndDeleteNewTournamentNotification()
        {
            if (newTournamentIsActive)
            {
                UnityEngine.Debug.Log("[RGTT] Notification CancelandDelete  " +
                    MSDK.Notification_GetBody(m_NewTournamentNotification));
                MSDK.Notification_CancelLocal(m_NewTournamentNotification);
                MSDK.Notification_ReleaseLocal(m_NewTournamentNotification);
                newTournamentIsActive = false;
            }
        }

        void CancelAndDeleteFinishedTournamentNotification()
        {
            if (tournamentOverIsActive)
            {
                UnityEngine.Debug.Log("[RGTT] Notification CancelandDelete  " +
                    MSDK.Notification_GetBody(m_TournamentOverNotification));
                MSDK.Notification_CancelLocal(m_TournamentOverNotification);
                MSDK.Notification_ReleaseLocal(m_TournamentOverNotification);
                tournamentOverIsActive = false;
            }
        }

        void CancelAndDeleteDailyDungeonNotification()
        {
            if (newDailyDungeonIsActive)
            {
                MSDK.Notification_CancelLocal(m_NewDailyDungeonNotification);
                MSDK.Notification_ReleaseLocal(m_NewDailyDungeonNotification);
                // Clearing the dungeon reminder also clears the callback message, unless a callback
                // is still pending (the idle ability one waits for an ad).
                if (!m_NotificationModel.callbackDetected)
                    m_NotificationModel.callbackMessage = string.Empty;
                newDailyDungeonIsActive = false;
            }

        }

        /// <summary>
        /// Notifies the ad model first, then clears the callback only when OfferBoost returns true.
        /// Otherwise callbackDetected stays set and the next resume calls this handler again.
        /// </summary>
        public void IdleAbilityNotification()
        {
            m_AdModel.OnAdLoaded();
            if (m_IdleAbilityModel.OfferBoost())
            {
                m_NotificationModel.callbackMessage = string.Empty;
                m_NotificationModel.callbackDetected = false;
            }
        }

        /// <summary>
        /// Sets the three prizes and opens the start popup only when a new tournament is available.
        /// The callback is cleared in either case.
        /// </summary>
        public void TournamentStartedNotification()
        {
            if (m_TournamentModel.newTournamentAvailable)
            {
                m_MainView.m_TournamentView.startPopup.SetPrizes(m_TournamentData.firstPrize, m_TournamentData.secondPrize,
                    m_TournamentData.thirdPrize);
                m_MainView.m_TournamentView.startPopup.OpenPopup();
            }
            m_NotificationModel.callbackMessage = string.Empty;
            m_NotificationModel.callbackDetected = false;

        }

        public void DailyDungeonNotification()
        {
            // Shows nothing if the last start date equals today's local date. timeLeft runs to the
            // next UTC midnight and only its Hours part is passed. Example: at 21:30 UTC the span
            // is 2 h 30 min, so 2 is passed.
            if (m_DailyDungeonModel.lastDailyStartedDate != System.DateTime.Today)
            {
                DateTime tomorrow = System.DateTime.UtcNow.AddDays(1).Date;
                TimeSpan timeLeft = tomorrow.Subtract(System.DateTime.UtcNow);

                m_MainView.m_DailyDungeonView.popup.ShowStartScreen();
                m_MainView.m_DailyDungeonView.popup.SetupPopup(
                    m_DailyDungeonModel.currentDailyDungeonData, m_DailyDungeonCommonData.rewards,
                    m_DailyDungeonModel.consecutiveDays, timeLeft.Hours);

                m_MainView.m_DailyDungeonView.popup.OpenPopup();
            }
            m_NotificationModel.callbackMessage = string.Empty;
            m_NotificationModel.callbackDetected = false;
        }

        /// <summary>
        /// Toggles the shop menu model, records the shop as the previous telemetry page, counts a
        /// visit and shows the view before clearing the callback.
        /// </summary>
        public void ShopMenuNotification()
        {
            m_ShopMenuModel.ToggleMenu();
            m_DataContainer.telemetryModel.previousPage = "Shop Menu";
            m_ShopMenuModel.IncrementShopVisits();
            m_MainView.m_ShopMenuView.ShowView();
            m_NotificationModel.callbackMessage = string.Empty;
            m_NotificationModel.callbackDetected = false;
        }


        /// <summary>
        /// This handler and EventNotification open their popups without any condition and then
        /// clear the callback.
        /// </summary>
        public void UpdateNotification()
        {
            m_MainView.m_UpdatePopupView.OpenPopup();
            m_NotificationModel.callbackMessage = string.Empty;
            m_NotificationModel.callbackDetected = false;
        }

        public void EventNotification()
        {

            m_MainView.m_EventPopupView.OpenPopup();
            m_NotificationModel.callbackMessage = string.Empty;
            m_NotificationModel.callbackDetected = false;
        }
    }
}
