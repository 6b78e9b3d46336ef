/*
 * Fills one ranking row from plain values: the texts, a highlight on the player's own row, and an
 * up or down arrow with the size of the move.
 */
using GameClient.Localization.UI;
using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// One entrant in a tournament ranking: rank, name, level reached and how the rank moved.
    /// </summary>
    public class TournamentRankItemView : MonoBehaviour
    {
        public LocalizedText rankText;
        public LocalizedText nameText;
        public LocalizedText levelText;
        public LocalizedText rankChangeText;
        public GameObject playerHighlight;
        public GameObject rankUpIcon;
        public GameObject rankDownIcon;

        public void SetItem(int rank, string playerName, string level, bool isPlayer, int rankChange)
        {
            rankText.SetTemplateText(rank.ToString());
            nameText.SetTemplateText(playerName);
            levelText.SetTemplateText(level);
            playerHighlight.SetActive(isPlayer);
            rankUpIcon.SetActive(rankChange > 0);
            rankDownIcon.SetActive(rankChange < 0);
            // The sign picks the arrow and the text shows the magnitude. A change of -3 shows the
            // down icon and "3", while 0 hides both icons and blanks the text.
            rankChangeText.SetTemplateText(rankChange != 0 ? System.Math.Abs(rankChange).ToString() : string.Empty);
        }
    }
}
