using GameClient.Localization.UI;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The onboarding popup; OnboardingController closes it through the continue button.
    /// </summary>
    public class TutorialPopupDialogView : PopupBaseView
    {
        public LocalizedText titleText;
        public LocalizedText bodyText;
        public Button continueButton;

        public void ShowTutorialPopup(string title, string body)
        {
            titleText.SetTemplateText(title);
            bodyText.SetTemplateText(body);
            OpenPopup();
        }
    }
}
