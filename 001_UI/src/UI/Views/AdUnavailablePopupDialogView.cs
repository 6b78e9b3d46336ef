using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// Tells the player no ad could be loaded; OK only closes it.
    /// </summary>
    public class AdUnavailablePopupDialogView : PopupBaseView
    {
        public Button okButton;

        void Start()
        {
            okButton.onClick.AddListener(ClosePopup);
        }
    }
}
