using System.Collections.Generic;
using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// The statistics screen: one label/value row per tracked stat, in the order they are added. It
    /// opens over the achievement screen and closes as the other popups do.
    /// </summary>
    public class StatsScreenView : PopupBaseView
    {
        public Transform itemContainer;
        public StatScreenItemView itemPrefab;

        private List<StatScreenItemView> m_Items = new List<StatScreenItemView>();

        public void AddItem(string label, string value)
        {
            StatScreenItemView item = Instantiate(itemPrefab);
            item.transform.SetParent(itemContainer, false);
            item.SetLabel(label);
            item.SetValue(value);
            m_Items.Add(item);
        }

        /// <summary>
        /// index is the row's position in the order AddItem was called; an index past the last row
        /// changes nothing.
        /// </summary>
        public void ChangeValue(int index, string value)
        {
            if (index < m_Items.Count)
            {
                m_Items[index].SetValue(value);
            }
        }
    }
}
