/*
 * Drives the sidekick quick-buy button, which always acts on the sidekick whose index is stored in
 * the quick-buy model's lastPurchasedSidekickId. Levelling up a sidekick or showing its info panel
 * makes that sidekick the target. A click then levels it again when it is affordable and not
 * burned out. The view is refreshed from that sidekick's model and data on currency, denomination,
 * init, burnout, revive and post-purchase events.
 */
using System.Collections.Generic;
using UnityEngine;
using UI.Views;
using UI.Models;
using Data;

namespace UI.Controllers
{
    public class QuickBuySidekickController
    {
        private DataContainer m_DataContainer;

        private QuickBuySidekickModel m_QuickBuyModel { get { return m_DataContainer.quickBuySidekickModel; } }

        private List <SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }

        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }

        private SidekickMenuModel m_MenuModel { get { return m_DataContainer.sidekickMenuModel; } }

        private List<SidekickData> m_SidekickData { get { return m_DataContainer.sidekickDataList; } }

        private OnboardingModel m_OnboardingModel { get { return m_DataContainer.onboardingModel; } }

        private StatTrackingModel m_StatTrackingModel
        {
            get
            {
                return m_DataContainer.statTrackingModel;
            }
        }

        private SideKickInfoModel m_SidekickInfoModel { get { return m_DataContainer.sideKickInfoModel; } }

        private QuickBuySidekickView m_MainView;

        public QuickBuySidekickController(DataContainer dc, QuickBuySidekickView view)
        {
            m_DataContainer = dc;
            m_MainView = view;

            // Each sidekick's level-up event passes its index to OnSidekickPurchased, which
            // retargets the button.
            m_SidekickModelList.ForEach(x => x.onSidekickLeveledUp += OnSidekickPurchased);
            
            m_MainView.levelUpButton.onClick.AddListener(OnButtonClicked);

            m_CurrencyModel.onSoftCurrencyChangedEvent += (gold) => { UpdateView(); };
            m_MenuModel.onDenominationChanged += UpdateView;

            m_SidekickInfoModel.onShowSideKickInfoEvent += OnSidekickPurchased;

            m_QuickBuyModel.onInit += UpdateView;

            // These per-sidekick events only refresh the view and never change the target. The
            // unlock effect plays for an unlock by any sidekick, not only the targeted one.
            for (int i = 0; i < m_SidekickModelList.Count; i++)
            {
                m_SidekickModelList[i].onSidekickUnlockedSkill += ResetUnlockEffect;
                m_SidekickModelList[i].onCheckBurnoutFX += UpdateView;
                m_SidekickModelList[i].onRevive += (index) => { UpdateView(); };
            }

            // Index 0 is read directly here, so the list must hold at least one sidekick.
            if (m_SidekickModelList[0].level > 0 || m_StatTrackingModel[StatTrackingData.EStatType.Encores] > 0)
            {
                m_MainView.ShowButton();
            }
            else
            {
                m_MainView.HideButton();
            }
        }

        private void OnButtonClicked()
        {
            // lastPurchasedSidekickId must be a valid index into both sidekickModelList and
            // sidekickDataList, since both are indexed with it.
            if (m_SidekickModelList[m_QuickBuyModel.lastPurchasedSidekickId].canAfford && !m_SidekickModelList[m_QuickBuyModel.lastPurchasedSidekickId].isBurnedOut)
            {
                m_MainView.purchaseVFX.Activate(PurchaseVFXTarget.SidekickQuickbuy);
                m_SidekickModelList[m_QuickBuyModel.lastPurchasedSidekickId].LevelUp();
                m_QuickBuyModel.SendButtonClickedEvent();
            }

            UpdateView();
        }

        public void UpdateView()
        {
            SidekickModel lastPurchasedSidekickModel = m_SidekickModelList[m_QuickBuyModel.lastPurchasedSidekickId];
            // A burned-out sidekick is shown as unaffordable, whatever its canAfford says,
            // matching the click guard above.
            m_MainView.UpdateView(
                m_SidekickData[m_QuickBuyModel.lastPurchasedSidekickId].quickBuyGraphic,
                (lastPurchasedSidekickModel.level > 0),
                lastPurchasedSidekickModel.nextLevelIncrement,
                (!lastPurchasedSidekickModel.isBurnedOut ? lastPurchasedSidekickModel.canAfford : false),
                lastPurchasedSidekickModel.GetNextSkillProgress()
            );
        }

        /// <summary>
        /// Example: sidekick 2 levels up, so the id becomes 2 and the view switches to sidekick 2's
        /// graphic and level increment. The button is shown first if the view is not active and
        /// enabled.
        /// </summary>
        private void OnSidekickPurchased(int index)
        {
            if (!m_MainView.isActiveAndEnabled)
            {
                m_MainView.ShowButton();
            }

            m_QuickBuyModel.lastPurchasedSidekickId = index;
            UpdateView();
        }

        private void ResetUnlockEffect(int bandmateIndex)
        {
            m_MainView.PlayUnlockEffect();
        }
    }
}
