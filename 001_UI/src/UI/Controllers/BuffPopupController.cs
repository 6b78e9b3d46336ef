/*
 * Forwards the buff popup model's show and hide events to the popup view, passing the message and
 * ability name through unchanged; the controller keeps no other state.
 */
using UI.Models;
using UI.Views;
using UnityEngine;

namespace UI.Controllers
{
    public class BuffPopupController
    {
        BuffPopupView m_BuffPopupView;

        public BuffPopupController(DataContainer dataContainer, BuffPopupView popupView)
        {
            dataContainer.buffPopupModel.onShowPopup += OnShowPopup;
            dataContainer.buffPopupModel.onHidePopup += OnHidePopup;
            m_BuffPopupView = popupView;
        }

        void OnHidePopup()
        {
            m_BuffPopupView.HidePopup();
        }

        void OnShowPopup(string message, string abilityName)
        {
            m_BuffPopupView.ShowPopup(message,abilityName);
        }
    }
}
