using GameClient.Localization.UI;
using HfxLocalization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// One tournament prize tier: the tier's description formatted with its rank threshold ({0}),
    /// and the reward's icon and amount text formatted with the reward amount ({0}).
    /// </summary>
    public class TournamentPrizeView : MonoBehaviour
    {
        public LocalizedText descriptionText;
        public LocalizedText rewardText;
        public Image rewardIcon;

        public void SetPrize(Data.TournamentData.TournamentPrize prize, int threshold)
        {
            descriptionText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(prize.tierDescription), threshold));
            rewardText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(prize.tierSubstring), prize.prize.rewardAmount));
            rewardIcon.sprite = prize.prize.icon;
        }
    }
}
