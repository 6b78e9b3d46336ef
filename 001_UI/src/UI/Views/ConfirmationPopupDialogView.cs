/*
 * Generic yes/no popup exposing its two buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class ConfirmationPopupDialogView : PopupBaseView
    {
        public Button yesButton;
        public Button noButton;
    }
}
