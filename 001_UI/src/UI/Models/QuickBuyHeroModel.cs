using UnityEngine;
using Data;

namespace UI.Models
{
    public class QuickBuyHeroModel
    {
        public delegate void OnQuickBuyButtonClicked();

        public OnQuickBuyButtonClicked onQuickBuyButtonClicked;

        private Scripts.ViewUpdateEvents m_UpdateEvents;

        public QuickBuyHeroModel(Scripts.ViewUpdateEvents updateEvents)
        {
            m_UpdateEvents = updateEvents;
        }

        /// <summary>
        /// Listeners are notified through the view update queue, not called straight away. Nothing
        /// is queued when no one has subscribed.
        /// </summary>
        public void SendButtonClickedEvent()
        {
            if(onQuickBuyButtonClicked != null)
            {
                m_UpdateEvents.AddEvent(() =>
                {
                    onQuickBuyButtonClicked();
                });
            }
        }
    }
}
