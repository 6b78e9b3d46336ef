/*
 * Shows a countdown in the active-ability view for each consumable or skill that is running. The
 * constructor subscribes to each model's start, tick and end events. A start adds a view timer and
 * stores its id under the model's list index. Each tick writes the remaining time into that timer
 * as minutes and seconds, and the end removes the view timer and its key. Consumables and skills
 * use separate dictionaries, so the same index can be active in both at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    public class ActiveBuffController
    {
        private DataContainer m_DataContainer;
        private ActiveAbilityMasterView m_MainView;
        /// <summary>
        /// Each maps a model's index in the data container's list to the id that AddNewTimer
        /// returned; an entry exists only between a start event and a stop event.
        /// </summary>
        Dictionary<int,int> m_ActiveConsumableTimers = new Dictionary<int,int>();
        Dictionary<int, int> m_ActiveSkillTimers = new Dictionary<int, int>();

        public ActiveBuffController(DataContainer dataContainer, ActiveAbilityMasterView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

            // The lists are read once, here, and the handlers are never unsubscribed, so only
            // models present at construction drive timers.
            foreach (ConsumableModel consumable in m_ConsumableModelList)
            {
                consumable.onConsumableUsed += StartConsumableTimer;
                consumable.updateDurationTimer += UpdateConsumableTimer;
                consumable.onConsumableExpired += StopConsumableTimer;
            }

            foreach (SkillModel skill in m_SkillModelList)
            {
                skill.updateDurationTimer += UpdateSkillTimer;
                skill.onSkillStart += StartSkillTimer;
                skill.onSkillComplete += StopSkillTimer; 
            }

        }

        List<ConsumableModel> m_ConsumableModelList
        {
            get { return m_DataContainer.consumableModelList; }
        }

        List<SkillModel> m_SkillModelList
        {
            get { return m_DataContainer.skillModelList; }
        }

        /// <summary>
        /// Calls with startTimer false do nothing, and a repeat start for an index that already has
        /// a timer returns early, so no second view timer is added and Add never sees a duplicate
        /// key.
        /// </summary>
        void StartConsumableTimer(int index, bool startTimer)
        {   
            if(startTimer)
            {
                if (m_ActiveConsumableTimers.ContainsKey(index))
                {
                    return;
                }
                int activeBuffTimerId = m_MainView.AddNewTimer(m_ConsumableModelList[index].m_ConsumableData.m_ConsumableIcon);
                m_ActiveConsumableTimers.Add(index,activeBuffTimerId);
            }            
        }

        void StartSkillTimer(int index, bool startTimer)
        {
            if(startTimer)
            {
                if (m_ActiveSkillTimers.ContainsKey(index))
                {
                    return;
                }
                int activeBuffTimerId = m_MainView.AddNewTimer(m_SkillModelList[index].skillData.skillGraphic);
                m_ActiveSkillTimers.Add(index, activeBuffTimerId);
            }
        }

        void UpdateSkillTimer(int index, float timer)
        {
            // Example: timer 125.3 rounds up to 126 seconds, shown as "02:06"; 59.5 rounds up to 60
            // and shows as "01:00".
            int minutes = Mathf.CeilToInt(timer) / 60;
            // Both parts come from the rounded-up total, so any time left above zero shows at
            // least "00:01": 0.2 becomes 1 second.
            int seconds = Mathf.CeilToInt(timer) % 60;
            // The model ticks every frame but its start reaches here through the view update queue
            // at the end of the frame, so the first tick finds no timer yet.
            int timerId;
            if (m_ActiveSkillTimers.TryGetValue(index, out timerId))
            {
                m_MainView.UpdateTimer(timerId, minutes.ToString("D2") + ":" + seconds.ToString("D2"));
            }
        }

        void UpdateConsumableTimer(int index, float timer)
        {
            int minutes = Mathf.CeilToInt(timer) / 60;
            int seconds = Mathf.CeilToInt(timer) % 60;
            // A timed consumable without a countdown of its own (a gold pile) ticks with no timer.
            int timerId;
            if (m_ActiveConsumableTimers.TryGetValue(index, out timerId))
            {
                m_MainView.UpdateTimer(timerId, minutes.ToString("D2") + ":" + seconds.ToString("D2"));
            }
        }
        
        /// <summary>
        /// Expects a timer registered for index; the dictionary indexer throws KeyNotFoundException
        /// if StartConsumableTimer never added one.
        /// </summary>
        void StopConsumableTimer(int index)
        {
            m_MainView.RemoveTimer(m_ActiveConsumableTimers[index]);
            m_ActiveConsumableTimers.Remove(index);
        }

        /// <summary>
        /// The same precondition holds for skills; removing the key lets a later start create a
        /// fresh timer.
        /// </summary>
        void StopSkillTimer(int index)
        {
            m_MainView.RemoveTimer(m_ActiveSkillTimers[index]);
            m_ActiveSkillTimers.Remove(index);
        }
    }
}
