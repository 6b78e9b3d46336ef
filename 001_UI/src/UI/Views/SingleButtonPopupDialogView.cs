/*
 * A popup view that exposes one OK button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class SingleButtonPopupDialogView : PopupBaseView
    {
        public Button okButton;
    }
}
