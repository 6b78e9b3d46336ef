using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// Tells the player a new version is out: update opens the store page, close dismisses it.
    /// </summary>
    public class UpdatePopupView : PopupBaseView
    {
        public Button updateButton;
        public Button closeButton;
        public string storeUrl = "https://play.google.com/store/apps/details?id=com.valdemex.rockgods";

        void Start()
        {
            updateButton.onClick.AddListener(OnUpdateClicked);
            closeButton.onClick.AddListener(ClosePopup);
        }

        private void OnUpdateClicked()
        {
            Application.OpenURL(storeUrl);
            ClosePopup();
        }
    }
}
