/*
 * Drives the hero quick-buy button: it shows or hides the button, levels the hero up on click when
 * affordable, and refreshes the view from the hero model. The model properties are read through
 * the DataContainer on each access rather than cached. Currency changes, denomination changes,
 * level changes and skill unlocks reach the view through event subscriptions made in the
 * constructor.
 */
using UnityEngine;
using UI.Views;
using UI.Models;
using Data;

namespace UI.Controllers
{
    public class QuickBuyMainHeroController
    {
        private DataContainer m_DataContainer;

        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }

        private QuickBuyHeroModel m_QuickBuyModel { get { return m_DataContainer.quickBuyHeroModel; } }

        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }

        private MainHeroMenuModel m_MenuModel { get { return m_DataContainer.mainHeroMenuModel; } }

        private OnboardingModel m_OnboardingModel { get { return m_DataContainer.onboardingModel; } }

        private StatTrackingModel m_StatTrackingModel
        {
            get
            {
                return m_DataContainer.statTrackingModel;
            }
        }

        private QuickBuyMainHeroView m_MainView;

        public QuickBuyMainHeroController(DataContainer dc, QuickBuyMainHeroView view)
        {
            m_DataContainer = dc;
            m_MainView = view;

            m_MainView.levelUpButton.onClick.AddListener(OnButtonClicked);

            m_CurrencyModel.onSoftCurrencyChangedEvent += OnCurrencyChanged;
            m_MenuModel.onDenominationChanged += UpdateView;
            m_HeroModel.onLevelChangedEvent += OnHeroLeveledUp;
            m_HeroModel.onUnlockedSkill += ResetUnlockEffect;

            // The button starts visible if the hero is past level 1 or any encore has been
            // recorded. For example, level 1 with zero encores starts hidden, and the next level
            // change shows the button through OnHeroLeveledUp.
            if (m_HeroModel.level > 1 || m_StatTrackingModel[StatTrackingData.EStatType.Encores] > 0)
            {
                m_MainView.ShowButton();
            }
            else
            {
                m_MainView.HideButton();
            }
        }
        
        /// <summary>
        /// The new soft-currency amount is not needed, because affordability is reread from the
        /// hero model.
        /// </summary>
        private void OnCurrencyChanged(double throwAway)
        {
            UpdateView();
        }

        public void UpdateView()
        {
            m_MainView.UpdateView((m_HeroModel.level > 0),
                m_HeroModel.nextLevel,
                m_HeroModel.canAfford,
                m_HeroModel.GetSkillProgress()
            );
        }

        private void OnHeroLeveledUp()
        {
            m_MainView.ShowButton();
        }

        private void OnButtonClicked()
        {
            // An unaffordable click changes nothing but still falls through to UpdateView, so the
            // view reflects the current state.
            if (m_HeroModel.canAfford)
            {
                m_MainView.purchaseVFX.Activate(PurchaseVFXTarget.HeroQuickbuy);
                m_HeroModel.LevelUp();
                m_QuickBuyModel.SendButtonClickedEvent();
            }
    
            UpdateView();
        }

        private void ResetUnlockEffect()
        {
            m_MainView.PlayUnlockEffect();
        }
    }
}
