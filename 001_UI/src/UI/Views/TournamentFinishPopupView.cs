using Data;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The final ranking of a finished tournament with the prize won; claim collects it.
    /// </summary>
    public class TournamentFinishPopupView : TournamentStatusPopupView
    {
        public Button claimButton;
        public TournamentPrizeView prizeView;

        protected override void Start()
        {
            base.Start();
            claimButton.onClick.AddListener(ClosePopup);
        }

        public void SetPrize(TournamentData.TournamentPrize prize, int threshold)
        {
            prizeView.SetPrize(prize, threshold);
        }
    }
}
