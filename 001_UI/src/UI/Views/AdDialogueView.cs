/*
 * Drives the ad query and claim popups: fills their text, icons and button styles, and shows or
 * hides them. After ResetButtonDelay, Update keeps the query's yes and no buttons hidden until
 * buttonDelay seconds pass, so a quick tap cannot hit them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class AdDialogueView : MonoBehaviour
    {
        #region Public types
        public delegate void Callback();
        #endregion // Public

        #region Public fields
        public AdQueryPopupDialogView queryView;
        public AdClaimPopupDialogView claimView;

        public AdUnavailablePopupDialogView adUnavaliableErrorPopupView;

        /// <summary>
        /// Optional hooks, called when this object is enabled or disabled if they are set.
        /// </summary>
        public Callback onEnabledCB;
        public Callback onDisabledCB;

        public float buttonDelay = 0.5f;
        #endregion // Public

        #region Private fields.
        /// <summary>
        /// Seconds since the last ResetButtonDelay. Because it starts at 0, the first buttonDelay
        /// after load also ends by showing the buttons.
        /// </summary>
        private float m_Timer;
        #endregion


        #region MonoBehavior methods
        private void OnEnable()
        {
            if (this.onEnabledCB != null)
            {
                this.onEnabledCB();
            }
        }
        
        private void OnDisable()
        {
            if (this.onDisabledCB != null)
            {
                this.onDisabledCB();
            }
        }
        #endregion // MonoBehavior


        #region Public methods
        public void ShowQueryDialogue()
        {
            queryView.OpenPopup();
        }

        public void HideQueryDialogue()
        {
            queryView.ClosePopup();
        }

        /// <summary>
        /// The yes button stays interactable in both states; readiness only changes its palette and
        /// swaps the static image for the glow image.
        /// </summary>
        public void UpdateAdWatchButton(bool isReady)
        {
            queryView.yesButton.interactable = true;
            queryView.yesButton.GetComponent<Style.ButtonColorizer>().palletKey = isReady ? Style.ButtonPallet.EKey.AdWatchReady : Style.ButtonPallet.EKey.AdWatchNotReady;
            queryView.staticImage.gameObject.SetActive(!isReady);
            queryView.glowImage.gameObject.SetActive(isReady);
        }

        public void SetDialogData(string queryContextText, string queryRewardText, Sprite queryRewardIcon, 
                                  string claimContextText, string claimRewardText, Sprite claimRewardIcon, 
                                  bool isSatyr, bool isAdWatch, bool hasSubString = false, string subString ="")
        {
            queryView.SetDialogData(queryContextText, queryRewardText, queryRewardIcon, isSatyr, hasSubString, subString);
            // Non-ad dialogs get the positive palette here; ad dialogs leave the button look to
            // UpdateAdWatchButton.
            if(false == isAdWatch)
            {
                queryView.yesButton.interactable = true;
                queryView.yesButton.GetComponent<Style.ButtonColorizer>().palletKey = Style.ButtonPallet.EKey.PositiveActive;
            }
            queryView.adWatchImage.gameObject.SetActive(isAdWatch);
            claimView.SetDialogData(claimContextText, claimRewardText, claimRewardIcon, isSatyr, hasSubString, subString);

        }

        public void ShowClaimDialogue(bool isSatyr)
        {
            // Sets the character images again because ShowClaimDialogue takes isSatyr
            // independently of SetDialogData.
            claimView.satyrImage.SetActive(isSatyr);
            claimView.prometheusImage.SetActive(!isSatyr);
            claimView.OpenPopup();
        }

        public void HideClaimDialogue()
        {
            claimView.ClosePopup();
        }

        /// <summary>
        /// Acts only while the query popup is closed: it hides both buttons and restarts the timer,
        /// so they reappear buttonDelay seconds later.
        /// </summary>
        public void ResetButtonDelay()
        {
            if(false == queryView.isOpen)
            {
                m_Timer = 0;

                queryView.yesButton.gameObject.SetActive(false);
                queryView.noButton.gameObject.SetActive(false);
            }

        }

        void Update()
        {
            // we want to delay the buttons enabling a bit so player doesn't accidently mash them
            if (m_Timer < buttonDelay)
            {
                m_Timer += Time.deltaTime;

                // Nested inside the timer check, so the buttons are activated once per reset, not
                // every frame.
                if (m_Timer >= buttonDelay)
                {
                    queryView.yesButton.gameObject.SetActive(true);
                    queryView.noButton.gameObject.SetActive(true);
                }
            }
        }
        #endregion // Public methods
    }
}
