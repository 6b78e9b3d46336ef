using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// Shown when the player chose not to be asked again; AndroidPermissionGranter opens the app
    /// settings on retry and quits on exit.
    /// </summary>
    public class PermissionMarkedView : PopupBaseView
    {
        public Button retryButton;
        public Button exitButton;
    }
}
