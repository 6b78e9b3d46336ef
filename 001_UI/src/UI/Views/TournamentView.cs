using System;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The tournament button with the time left in a running tournament, and the tournament's
    /// start, status and finish popups.
    /// </summary>
    public class TournamentView : MonoBehaviour
    {
        public Button tournamentButton;
        public LocalizedText timerText;
        public TournamentStartPopupView startPopup;
        public TournamentStatusPopupView statusPopupView;
        public TournamentFinishPopupView finishPopup;

        public void SetTimeRemaining(TimeSpan timeRemaining)
        {
            timerText.SetTemplateText(FormatTimeRemaining(timeRemaining));
        }

        /// <summary>
        /// Hours include whole days, e.g. 1 day 2h 3m 4s shows "26:03:04"; time past the end shows
        /// as zero.
        /// </summary>
        public static string FormatTimeRemaining(TimeSpan timeRemaining)
        {
            if (timeRemaining < TimeSpan.Zero)
            {
                timeRemaining = TimeSpan.Zero;
            }
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeRemaining.TotalHours, timeRemaining.Minutes, timeRemaining.Seconds);
        }
    }
}
