/*
 * Keeps a stack of popups so that only the topmost one is visible, with a shared background shown
 * while any popup is open. Opening hides the current top before pushing the new popup, and closing
 * pops and re-shows the one beneath. For example, opening A then B hides A; closing then hides B
 * and shows A again.
 */
using UI.Views;
using UnityEngine;
using System.Collections.Generic;

namespace UI.Controllers
{
    public class PopupNavigationController : MonoBehaviour
    {
        public GameObject popupBackground;

        private Stack<PopupBaseView> m_PopupStack;

        void Start()
        {
            popupBackground.SetActive(false);

            // The stack is created here in Start, so OpenPopup and ClosePopup must not run before
            // Start. The 8 is only an initial capacity.
            m_PopupStack = new Stack<PopupBaseView>(8);
        }

        public void OpenPopup(PopupBaseView openedPopup)
        {
            if (m_PopupStack.Count == 0)
            {
                popupBackground.SetActive(true);
            }
            else
            {
                m_PopupStack.Peek().gameObject.SetActive(false);
            }

            m_PopupStack.Push(openedPopup);
            openedPopup.gameObject.SetActive(true);
        }

        public void ClosePopup(PopupBaseView closedPopup)
        {
            // Whichever popup is on top is closed, whatever is passed in. On an empty stack, Pop
            // throws InvalidOperationException.
            m_PopupStack.Pop().gameObject.SetActive(false);

            // Turn off the popup background if all popups are closed
            if (m_PopupStack.Count == 0)
            {
                popupBackground.SetActive(false);
            }
            else
            {
                m_PopupStack.Peek().gameObject.SetActive(true);
            }
        }
    }
}
