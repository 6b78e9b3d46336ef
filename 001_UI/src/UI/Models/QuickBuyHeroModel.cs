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
        /// is queued when no one has subscribed; the listeners are those of the click.
        /// </summary>
        public void SendButtonClickedEvent()
        {
            OnQuickBuyButtonClicked handler = onQuickBuyButtonClicked;
            if(handler != null)
            {
                m_UpdateEvents.AddEvent(() =>
                {
                    handler();
                });
            }
        }
    }
}
