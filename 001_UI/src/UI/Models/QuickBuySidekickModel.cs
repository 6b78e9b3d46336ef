/*
 * Keeps the ID of the last sidekick bought in persistent data under a fixed key, with 0 as the
 * default. It also passes init and quick-buy click notifications to listeners by queuing closures
 * on the view update events object.
 */
using UnityEngine;
using Data;

namespace UI.Models
{
    public class QuickBuySidekickModel
    {
        public delegate void OnInit();
        public delegate void OnQuickBuyButtonClicked();

        public OnInit onInit;
        public OnQuickBuyButtonClicked onQuickBuyButtonClicked;

        public int lastPurchasedSidekickId
        {
            get
            {
                return m_PersistentData.GetValue(m_LastPurchasedSidekickKey, 0);
            }
            set
            {
                m_PersistentData.SetValue(m_LastPurchasedSidekickKey, value);
            }
        }

        private string m_LastPurchasedSidekickKey = "last_purchased_sidekick_key";

        private Scripts.ViewUpdateEvents m_UpdateEvents;
        private BelroLix.Domain.PersistentData m_PersistentData;
        public QuickBuySidekickModel(Scripts.ViewUpdateEvents updateEvents, BelroLix.Domain.PersistentData persistentData)
        {
            m_UpdateEvents = updateEvents;
            m_PersistentData = persistentData;
        }

        public void Rewind()
        {
            // Stores 0, the same value the getter returns when nothing has been saved.
            lastPurchasedSidekickId = 0;
        }

        public void Init()
        {
            if (onInit != null)
            {
              m_UpdateEvents.AddEvent(() =>
                {
                    // This closure reads the onInit field when it runs, not when Init is called.
                    onInit();
                });
            }
        }

        public void SendButtonClickedEvent()
        {
            // Copying the delegate to a local fixes which listeners the queued closure will call,
            // unlike onInit above.
            OnQuickBuyButtonClicked handler = onQuickBuyButtonClicked;
            if (handler != null)
            {
                m_UpdateEvents.AddEvent(() =>
                {
                    handler();
                });
            }
        }
    }
}
