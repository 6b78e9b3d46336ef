using System;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UI.Views
{
    /// <summary>
    /// Configures the UI elements of a the main menus on the screen, allowing the player to toggle between available interactions
    /// with the game like inspecting menus with update actions.
    /// </summary>
    public class MenuButtonsView : MonoBehaviour
    {
        /// <summary>
        /// One bottom-menu tab: its button, idle and pressed visuals, and the notification bubble.
        /// </summary>
        [Serializable]
        public class MenuButton
        {
            public Button menuButton;
            public GameObject idleGroup;
            public GameObject depressedGroup;
            public GameObject notifyParent;
            public LocalizedText notifyNumbers;
        }

        [SerializeField]
        private MenuButton[] m_MenuButtons = new MenuButton[4];

        /// <summary>
        /// Toggles between the selected and unselected color states of a menu.  Currently applied
        /// to the menu buttons at the bottom of the screen.
        /// </summary>
        /// <param name="menuIndex">Selected menu for color state toggling</param>
        /// <param name="isDepressed">Reflects the state of the button being toggled</param>
        public void SetHighlight(EMenuIndex menuIndex, bool isDepressed)
        {
            // The idle and depressed groups are toggled as opposites, so exactly one is shown.
            m_MenuButtons[(int)menuIndex].idleGroup.SetActive(!isDepressed);
            m_MenuButtons[(int)menuIndex].depressedGroup.SetActive(isDepressed);
        }

        /// <summary>
        /// Handles the updates to the notification bubbles on the UI of the magin menus
        /// including numeric indicators for upgrades available.
        /// </summary>
        /// <param name="menuIndex">Selected menu for to make updates</param>
        /// <param name="alert">The notification text for the UI</param>
        public void SetNotification(EMenuIndex menuIndex, string alert)
        {
            m_MenuButtons[(int)menuIndex].notifyNumbers.SetTemplateText(alert);
            // An empty alert hides the bubble; alert must not be null or Length throws.
            m_MenuButtons[(int)menuIndex].notifyParent.SetActive(alert.Length > 0);
        }

        /// <summary>
        /// Sets the callback for when a button has been selected
        /// </summary>
        /// <param name="menuIndex">Selected menu for the call back</param>
        /// <param name="callback">The function invoked to handle the user triggered event</param>
        public void SetButtonCallback(EMenuIndex menuIndex, UnityAction callback)
        {
            // Listeners accumulate, so calling this twice for one tab invokes both callbacks.
            m_MenuButtons[(int)menuIndex].menuButton.onClick.AddListener(callback);
        }

        public GameObject GetButtonGameObject(EMenuIndex menuIndex)
        {
            return m_MenuButtons[(int)menuIndex].menuButton.gameObject;
        }
    }
}
