using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    /// <summary>
    /// The idle ability cell of the hero menu: its button offers the ad whose reward is the gold
    /// boost, or shows the unavailable popup when no ad can be shown; the view shows the time left.
    /// </summary>
    public class IdleAbilityController
    {
        private DataContainer m_DataContainer;
        private IdleAbilityView m_MainView;

        private IdleAbilityModel m_IdleAbilityModel { get { return m_DataContainer.idleAbilityModel; } }

        public IdleAbilityController(DataContainer dataContainer, IdleAbilityView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

            m_MainView.startTimerButton.onClick.AddListener(m_IdleAbilityModel.SendButtonClickedEvent);
            m_IdleAbilityModel.onButtonClickedEvent += OnButtonClicked;
            m_DataContainer.onModelUpdate += UpdateView;
        }

        private void OnButtonClicked()
        {
            if (!m_IdleAbilityModel.OfferBoost())
            {
                m_MainView.unavaliblePopupDialog.OpenPopup();
            }
        }

        private void UpdateView()
        {
            m_MainView.UpdateView(m_IdleAbilityModel.bonusTimeRemaining, m_IdleAbilityModel.bonusDuration, m_DataContainer.adModel.adLoaded);
        }
    }
}
