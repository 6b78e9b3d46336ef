/*
 * Relays Unity's application pause, resume and quit events to assignable callbacks. It also holds
 * notification texts and view references for other code to read.
 */
using UnityEngine;

namespace UI.Views
{
    public class NotificationView : MonoBehaviour
    {
        public delegate void NotificationViewCb();

        public NotificationViewCb OnSuspend;
        public NotificationViewCb OnResume;
        public NotificationViewCb OnQuit;

        public string idleGoldNotificationMessage;
        /// <summary>
        /// Hour values are only stored here; this class reads none of the notification fields.
        /// </summary>
        public int[] hoursUntilIdleGoldNotifications;
        public string idleAbilityNotificationMessage;

        public string newTournamentNotificationMessage;
        public string endTournamentNotificationMessage;

        public string newDailyDungeonNotificationMessage;

        public TournamentView m_TournamentView;
        public DailyDungeonView m_DailyDungeonView;
        public ShopMenuView m_ShopMenuView;
        public UpdatePopupView m_UpdatePopupView;
        public EventPopupView m_EventPopupView;

        /// <summary>
        /// Unity calls this with true when the app is suspended and false when it returns. Each
        /// callback is skipped when nothing is assigned.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                if (OnSuspend != null)
                {
                    OnSuspend();
                }
            }
            else if (OnResume != null)
            {
                OnResume();
            }
        }

        private void OnApplicationQuit()
        {
            if (OnQuit != null)
            {
                OnQuit();
            }
        }
    }
}
