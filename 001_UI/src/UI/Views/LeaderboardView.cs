using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// UI components of the leaderboard screen
    /// </summary>
    public class LeaderboardView : MonoBehaviour
    {
        /// <summary>
        /// Holds references only; the screen's behaviour is driven from outside.
        /// </summary>
        public Button   leaderboardButton;
        public SingleButtonPopupDialogView SocialNetworkConnectionUserCancelled;
        public SingleButtonPopupDialogView NoInternetConnection;

    }
}
