/*
 * Prestige confirmation popup. Confirming starts a ticket-rip animation and raises confirmPressed;
 * Update then watches the animator and raises ticketRipComplete once the animation reaches a state
 * tagged Complete.
 */
using UnityEngine;
using GameClient.Localization;
using GameClient.Localization.UI;
using HfxLocalization.UI;

namespace UI.Views
{
    [RequireComponent(typeof(Animator))]
    public class ConfirmPrestigePopupView : PopupBaseView
    {
        #region Public Actions
        public System.Action            canceledPressed;
        public System.Action            confirmPressed;
        public System.Action            ticketRipComplete;
        #endregion // Public Actions


        public LocalizedText            bodyText;
        [Multiline]
        public string                   prestigeMessage;

        [System.NonSerialized]          Animator m_TicketAnimator;
        /// <summary>
        /// Reset in OnEnable, so ticketRipComplete fires at most once per enable.
        /// </summary>
        [System.NonSerialized]          bool     m_TicketRipComplete = false;


        #region MonoBehaviour methods
        private void OnEnable()
        {
            m_TicketAnimator = GetComponent<Animator>();
            m_TicketRipComplete = false;
        }

        private void OnDisable()
        {
            m_TicketAnimator = null;
        }
        #endregion // MonoBehaviour methods


        #region Public methods
        public void SetPrestigeReward(string reward, string prestigePointPower)
        {
            // {0} receives the reward and {1} the prestige point power after placeholder
            // expansion.
            bodyText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(prestigeMessage), reward, prestigePointPower));
        }

        /// <summary>
        /// The animation trigger is set before the callback runs, so the rip starts even if a
        /// listener closes the popup.
        /// </summary>
        public void ConfirmedPressed()
        {
            m_TicketAnimator.SetTrigger("StartTicketRip");

            // Notify the world we pressed the button.
            if (confirmPressed != null)
            {
                confirmPressed.Invoke();
            }
        }

        public void CanceledPressed()
        {
            if (canceledPressed != null)
            {
                canceledPressed.Invoke();
            }
        }
        #endregion // Public methods


        #region MonoBehaviour methods
        /// <summary>
        /// Polls layer 0 every frame. If the animator's current state there is already tagged
        /// Complete, the event fires without a confirm press.
        /// </summary>
        void Update()
        {
            if (!m_TicketRipComplete)
            {
                if ( m_TicketAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Complete") )
                {
                    if(ticketRipComplete != null)
                    {
                        ticketRipComplete.Invoke();
                    }
                    m_TicketRipComplete = true;
                }
            }
        }
        #endregion // MonoBehaviour methods
    }
}
