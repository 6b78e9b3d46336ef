using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    /// <summary>
    /// The hero on stage: it attacks with every hit of the player's (taps and skills) and wears
    /// the outfit chosen in the hero info screen.
    /// </summary>
    public class HeroController
    {
        private HeroView m_MainView;
        private DataContainer m_DataContainer;

        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
        private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }

        public HeroController(DataContainer dataContainer, HeroView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

            m_EnemyModel.takeDamageEvent += OnEnemyTakeDamage;
            m_HeroModel.onBodyVariationChange += m_MainView.SetBodyVariation;
            m_HeroModel.onGuitarVariationChange += m_MainView.SetGuitarVariation;
            m_HeroModel.onBandanaVariationChange += m_MainView.SetBandanaVariation;

            m_MainView.SetBodyVariation(m_HeroModel.currentBodyVariationID);
            m_MainView.SetGuitarVariation(m_HeroModel.currentGuitarVariationID);
            m_MainView.SetBandanaVariation(m_HeroModel.currentBandanaVariationID);
        }

        private void OnEnemyTakeDamage(double dmg, bool isCrit, bool isPlayer)
        {
            if (isPlayer)
            {
                m_MainView.PlayAttack(isCrit);
            }
        }
    }
}
