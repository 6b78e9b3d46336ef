using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// Explains why the game needs the permission; AndroidPermissionGranter asks for it on OK.
    /// </summary>
    public class PermissionRequestView : PopupBaseView
    {
        public Button okButton;
    }
}
