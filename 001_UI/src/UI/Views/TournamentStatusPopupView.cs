using System;
using System.Collections.Generic;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The ranking of a running tournament, one row per entrant in the order added, with the time
    /// left.
    /// </summary>
    public class TournamentStatusPopupView : PopupBaseView
    {
        public Transform itemContainer;
        public TournamentRankItemView itemPrefab;
        public LocalizedText timeRemainingText;
        public Button closeButton;

        private List<TournamentRankItemView> m_Items = new List<TournamentRankItemView>();

        protected virtual void Start()
        {
            closeButton.onClick.AddListener(ClosePopup);
        }

        public void ClearItems()
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                Destroy(m_Items[i].gameObject);
            }
            m_Items.Clear();
        }

        /// <summary>
        /// rankChange is positive when the entrant moved up since the ranking was last shown.
        /// </summary>
        public void AddNewItemView(int rank, string playerName, string level, bool isPlayer, int rankChange)
        {
            TournamentRankItemView item = Instantiate(itemPrefab);
            item.transform.SetParent(itemContainer, false);
            item.SetItem(rank, playerName, level, isPlayer, rankChange);
            m_Items.Add(item);
        }

        public void SetTimeRemaining(TimeSpan timeRemaining)
        {
            timeRemainingText.SetTemplateText(TournamentView.FormatTimeRemaining(timeRemaining));
        }
    }
}
