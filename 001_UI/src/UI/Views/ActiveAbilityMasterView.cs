/*
 * Creates, updates and destroys ability timer rows under a scroll area. Callers refer to each row
 * by the integer key that AddNewTimer returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UI.Views
{
    public class ActiveAbilityMasterView : MonoBehaviour
    {
        [SerializeField]
        private ActiveAbilityTimerView                   m_TimerPrefab;
        [SerializeField]
        private RectTransform                            m_ScrollContent;
        private Dictionary<int, ActiveAbilityTimerView>  m_Timers = new Dictionary<int, ActiveAbilityTimerView>();

        public int AddNewTimer(Sprite icon)
        {
            ActiveAbilityTimerView newTimer = Instantiate(m_TimerPrefab);
            newTimer.SetImage(icon);
            newTimer.transform.SetParent(m_ScrollContent, false);
            // The key is the new view's hash code. Callers must keep it to update or remove the
            // row.
            int timerKey = newTimer.GetHashCode();
            m_Timers[timerKey] = newTimer;
            return timerKey;
        }

        public void UpdateTimer(int viewKey, string timer)
        {
            // An unknown key throws KeyNotFoundException.
            m_Timers[viewKey].SetTimer(timer);
        }

        public void RemoveTimer(int viewKey)
        {
            // Destroys the row's whole GameObject, then drops it from the dictionary.
            Destroy(m_Timers[viewKey].gameObject);
            m_Timers.Remove(viewKey);
        }
    }
}
