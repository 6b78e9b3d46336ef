/*
 * Runs the hero upgrade menu. The constructor wires the buttons and one skill view per SkillModel
 * once. ShowView and HideView add and remove the model subscriptions, so updates reach the view
 * only while it is open. Every refresh goes through UpdateView, which copies the hero model,
 * denomination, skills and soft currency into the shared ViewData and hands it to the view.
 * Opening and closing are driven by MainHeroMenuModel.onMenuToggleEvent, and hiding also closes
 * the hero customization menu.
 */
using Gameplay.Models;
using UI.Models;
using UI.Views;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UI.Controllers
{
    public class HeroMenuController
    {
        private HeroMenuView m_MainView { get; set; }
        private HeroMenuView.ViewData m_ViewData;

        private FormulaData m_FormulaData
        {
            get { return m_DataContainer.formulaData; }
        }

        private HeroModel m_MainHeroModel
        {
            get { return m_DataContainer.heroModel; }
        }

        private MainHeroMenuModel m_MainHeroMenuModel
        {
            get { return m_DataContainer.mainHeroMenuModel; }
        }

        private CurrencyModel m_CurrencyModel
        {
            get { return m_DataContainer.currencyModel; }
        }

        private CallToActionModel m_CallToActionModel
        {
            get { return m_DataContainer.callToActionModel; }
        }

        private DataContainer m_DataContainer;

        private List<SkillModel> m_SkillModelList
        {
            get { return m_DataContainer.skillModelList; }
        }

        private List<MainHeroProgressSkillModel> m_MainHeroProgressSkillModelList
        {
            get { return m_DataContainer.mainHeroProgressSkillModelList; }
        }

        private HeroInfoModel m_HeroInfoModel
        {
            get { return m_DataContainer.heroInfoModel; }
        }
        /// <summary>
        /// Click handlers for the skill upgrade buttons, one per skill view, created in the
        /// constructor.
        /// </summary>
        private List<UnityAction> m_SkillActions = new List<UnityAction>();

        public HeroMenuController(DataContainer dataContainer, HeroMenuView pmView)
        {
            m_DataContainer = dataContainer;

            if (null != pmView)
            {
                m_MainView = pmView;
                m_MainView.Init();
            }

            m_MainHeroMenuModel.onMenuToggleEvent += OnMenuToggled;
            m_MainView.amountToggleBtn.onClick.AddListener(m_MainHeroMenuModel.NextDenomination);
            m_MainView.upgradeButton.onClick.AddListener(OnUpgradeButtonClicked);
            m_MainView.closeBtn.onClick.AddListener(m_MainHeroMenuModel.CloseMenu);
            m_MainView.customizeHeroButton.onClick.AddListener(m_DataContainer.heroInfoModel.ShowHeroInfo);
            // The customize button both opens the hero info menu through its model and hides the
            // multiplier display.
            m_MainView.customizeHeroButton.onClick.AddListener(() => m_MainView.SetMultiplierVisible(false));

            foreach (SkillModel skillModel in m_SkillModelList)
            {
                m_MainView.AddHeroSkillView(skillModel.skillData);
            }

            // The copy of i is needed because a C# for-loop variable is shared by every lambda
            // created in the loop; without it, every button would use the final value.
            // heroSkillItemList[i] is taken to correspond to m_SkillModelList[i].
            for (int i = 0; i < m_MainView.heroSkillItemList.Count; i++)
            {
                int index = i;
                m_SkillActions.Add(() => OnSkillLevelUpButtonClicked(index));
                m_MainView.heroSkillItemList[ index ].upgradeButton.onClick.AddListener(m_SkillActions[index]);
            }

            // Initial hero figures are formatted here; UpdateView below then passes model state
            // through ViewData.ModelToView.
            m_ViewData = new HeroMenuView.ViewData();
            m_ViewData.heroViewData.itemName = "AW3S0M3 5AUC3";
            m_ViewData.heroViewData.nextLevelCost = NumberStringGenerator.GetString(m_MainHeroModel.nextLevelCost);
            m_ViewData.heroViewData.bonusAdded = NumberStringGenerator.GetString(m_MainHeroModel.tapDmgAdded);
            m_ViewData.heroViewData.level = m_MainHeroModel.level;
            m_ViewData.heroViewData.info = NumberStringGenerator.GetString(m_MainHeroModel.tapDamage);

            // This subscription is kept for the controller's lifetime, so the variation badge is
            // updated even while the menu is hidden.
            m_CallToActionModel.onVariationNotify += m_MainView.SetVariationNotification;

            m_SkillActions = new List<UnityAction>();

            m_MainHeroModel.UpdateModel();
            UpdateView();
        }

        /// <summary>
        /// Recomputes notifications, subscribes, and then refreshes the model and view before
        /// showing, so the menu opens with current values. Each ShowView must be paired with a
        /// HideView, because a second ShowView would add every handler twice.
        /// </summary>
        public void ShowView()
        {
            m_CallToActionModel.UpdateNotifications();
            m_CurrencyModel.onSoftCurrencyChangedEvent += OnSoftCurrencyChanged;
            m_MainHeroModel.onLevelChangedEvent += OnHeroLevelUp;
            m_MainHeroModel.onUnlockedSkill += m_MainView.PlayUnlockEffect;
            m_SkillModelList.ForEach(x => x.onLevelUpCB += OnSkillLevelUp);
            m_MainHeroProgressSkillModelList.ForEach(x => x.onSkillUnlock += OnProgressSkillUnlocked);
            m_MainHeroMenuModel.onDenominationChanged += OnDenominationChanged;
            m_MainHeroMenuModel.onRewind += OnRewind;
            m_MainHeroModel.UpdateModel();
            UpdateView();
            m_MainView.ShowView();
        }

        /// <summary>
        /// Removes exactly the handlers ShowView added and closes the hero info menu along with
        /// this one.
        /// </summary>
        public void HideView()
        {
            m_CurrencyModel.onSoftCurrencyChangedEvent -= OnSoftCurrencyChanged;
            m_MainHeroModel.onLevelChangedEvent -= OnHeroLevelUp;
            m_MainHeroModel.onUnlockedSkill -= m_MainView.PlayUnlockEffect;
            m_SkillModelList.ForEach(x => x.onLevelUpCB -= OnSkillLevelUp);
            m_MainHeroProgressSkillModelList.ForEach(x => x.onSkillUnlock -= OnProgressSkillUnlocked);
            m_MainHeroMenuModel.onDenominationChanged -= OnDenominationChanged;
            m_MainHeroMenuModel.onRewind -= OnRewind;
            m_HeroInfoModel.CloseMenu();
            m_MainView.HideView();
        }

        public void OnMenuToggled(bool show)
        {
            if (show)
            {
                ShowView();
            }
            else
            {
                HideView();
            }
        }

        public void OnRewind()
        {
            m_MainHeroModel.UpdateModel();
            UpdateView();
        }

        /// <summary>
        /// The amount is ignored; UpdateModel and UpdateView reread soft currency from the models.
        /// </summary>
        public void OnSoftCurrencyChanged(double softCurrencyAmount)
        {
            m_MainHeroModel.UpdateModel();
            UpdateView();
        }

        /// <summary>
        /// Only the displayed denomination changed, so the hero model is not recomputed.
        /// </summary>
        public void OnDenominationChanged()
        {
            UpdateView();
        }

        private void OnProgressSkillUnlocked()
        {
            m_MainHeroModel.UpdateModel();
            UpdateView();
        }

        private void UpdateView()
        {
            m_ViewData.ModelToView(m_MainHeroModel, m_MainHeroMenuModel.denomination, m_SkillModelList, m_CurrencyModel.softCurrency);
            UpdateHeroSkillViewDataList();

            m_MainView.UpdateView(m_ViewData);
        }

        /// <summary>
        /// The VFX plays before LevelUp; the view refresh arrives through onLevelChangedEvent,
        /// which OnHeroLevelUp handles only while the menu is shown.
        /// </summary>
        public void OnUpgradeButtonClicked()
        {
            m_MainView.purchaseVFX.Activate(PurchaseVFXTarget.HeroUpgrade, 0);
            m_MainHeroModel.LevelUp();
        }

        public void OnSkillLevelUpButtonClicked(int index)
        {            
            m_MainView.purchaseVFX.Activate(PurchaseVFXTarget.HeroAbility, index);
            m_SkillModelList[index].LevelUp();
        }

        public void OnHeroLevelUp()
        {
            m_MainHeroModel.UpdateModel();
            UpdateView();
        }

        /// <summary>
        /// Refreshes only the skill at index, which must be valid for both m_SkillModelList and
        /// skillViewDataList.
        /// </summary>
        public void OnSkillLevelUp(int index)
        {
            m_ViewData.skillViewDataList[index].ModelToView(m_SkillModelList[index], m_DataContainer.heroModel.level);
            m_MainView.UpdateHeroSkillView(index, m_ViewData.skillViewDataList[index]);
        }

        /// <summary>
        /// skillViewDataList must hold at least as many entries as m_SkillModelList; each entry is
        /// refilled using the current hero level.
        /// </summary>
        private void UpdateHeroSkillViewDataList()
        {
            for(int i=0; i<m_SkillModelList.Count; ++i)
            {
                m_ViewData.skillViewDataList[i].ModelToView(m_SkillModelList[i], m_DataContainer.heroModel.level);
            }
        }
    }
}
