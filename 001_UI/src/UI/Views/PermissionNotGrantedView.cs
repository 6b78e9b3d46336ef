using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// Shown after the player refused the permission; AndroidPermissionGranter asks again on retry
    /// and quits on exit.
    /// </summary>
    public class PermissionNotGrantedView : PopupBaseView
    {
        public Button retryButton;
        public Button exitButton;
    }
}
