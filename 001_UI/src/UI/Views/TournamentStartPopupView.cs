/*
 * Shows the three prize tiers of a tournament offer and closes the popup when confirm is pressed.
 */
using Data;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// Offers a new tournament with its three prize tiers; confirm starts it.
    /// </summary>
    public class TournamentStartPopupView : PopupBaseView
    {
        public Button confirmButton;
        public TournamentPrizeView firstPrizeView;
        public TournamentPrizeView secondPrizeView;
        public TournamentPrizeView thirdPrizeView;

        void Start()
        {
            // The listener is attached in Start, so a confirm press before Start has run does
            // nothing.
            confirmButton.onClick.AddListener(ClosePopup);
        }

        public void SetPrizes(TournamentData.TournamentPrize firstPrize, TournamentData.TournamentPrize secondPrize, TournamentData.TournamentPrize thirdPrize)
        {
            // Each prize view gets the prize and, as a separate argument, that prize's own
            // threshold field.
            firstPrizeView.SetPrize(firstPrize, firstPrize.threshold);
            secondPrizeView.SetPrize(secondPrize, secondPrize.threshold);
            thirdPrizeView.SetPrize(thirdPrize, thirdPrize.threshold);
        }
    }
}
