/*
 * Builds the achievement list by instantiating one item prefab per entry under the scroll content.
 * Each item's position in the list is the id used later to update it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Data;
using GameClient.Localization;
using GameClient.Localization.UI;
using UI.Controllers;

namespace UI.Views
{
    public class AchievementScreenView : PopupBaseView
    {
        [SerializeField]
        private AchievementScreenItemView       m_ItemViewPrefab;
        [SerializeField]
        private Transform                       m_ScrollContentParent;
        public  Button                          m_AchievementButton;
        public  SingleButtonPopupDialogView     m_SocialNetworkConnectionUserCancelled;
        public  SingleButtonPopupDialogView     m_NoInternetConnection;

        private List<AchievementScreenItemView> m_ItemViewList = new List<AchievementScreenItemView>();

        public void AddItem(AchievementItemViewData data, AchievementScreenController.OnButtonClickedCallback callback)
        {
            var itemView = Object.Instantiate(m_ItemViewPrefab);
            // Passes the current count as the item's index, so ids run 0, 1, 2 in AddItem order
            // and match UpdateItem's id.
            itemView.Setup(data, m_ItemViewList.Count, callback);
            // Passing false keeps the prefab's local layout instead of its world position.
            itemView.transform.SetParent(m_ScrollContentParent, false);
            m_ItemViewList.Add(itemView);
        }

        public void UpdateItem(int id, AchievementItemViewData data)
        {
            // id must be a value produced by AddItem; any other value throws
            // ArgumentOutOfRangeException.
            m_ItemViewList[id].UpdateView(data);
        }
    }
}
