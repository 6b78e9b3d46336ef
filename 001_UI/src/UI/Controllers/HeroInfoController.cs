/*
 * Drives the hero customization screen by listening to the shared models in DataContainer and
 * rebuilding the list of body, guitar or bandana variations when the category, an equipped
 * variation or an unlock changes. Each rebuild clears the view's items and then calls BuildMenu.
 * BuildMenu fills in the hero stats and tab badges and adds one item per variation of the current
 * category. Each item's button equips its variation, buys it, or opens the Facebook popup.
 * Confirming that popup opens a link, then unlocks and equips the Facebook-criterion variations in
 * all three lists. The controller keeps only references; all state lives in the models reached
 * through m_DataContainer.
 */
using System.Collections.Generic;
using Data;
using UI.Models;
using UI.Views;
using UnityEngine;

namespace UI.Controllers
{
    public class HeroInfoController
    {
        /// <summary>
        /// Source of every model and data list; each property below reads through it on every
        /// access, so the controller always sees the container's current references.
        /// </summary>
        private DataContainer m_DataContainer;
        private HeroInfoModel m_HeroInfoModel
        {
            get { return m_DataContainer.heroInfoModel; }
        }

        private HeroInfoView m_MainView { get; set; }

        private HeroModel m_HeroModel
        {
            get { return m_DataContainer.heroModel; }
        }

        private CurrencyModel m_CurrencyModel
        {
            get { return m_DataContainer.currencyModel; }
        }

        private List<GuitarVariationData> m_GuitarVariationDataList
        {
            get { return m_DataContainer.guitarVariationData; }
        }

        private List<BodyVariationData> m_BodyVariationDataList
        {
            get { return m_DataContainer.bodyVariationData; }
        }

        private List<BandanaVariationData> m_BandanaVariationDataList
        {
            get { return m_DataContainer.bandanaVariationData; }
        }

        /// <summary>
        /// Per-variation state such as unlocked, cost and notification flags. Entries are matched
        /// to the three data lists by comparing variationData references, so each data entry needs
        /// a model here or the Find calls below return null.
        /// </summary>
        private List<VariationModel> m_VariationModelList
        {
            get { return m_DataContainer.variationModelList; }
        }

        public HeroInfoController(DataContainer dataContainer, HeroInfoView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

            // Opening, closing and category changes all arrive as HeroInfoModel events, so tabs
            // and other controllers change the menu by writing to that model rather than calling
            // this class.
            m_HeroInfoModel.onShowHeroInfoEvent += OnOpenMenu;
            m_HeroInfoModel.onCloseMenuEvent += OnCloseMenu;
            m_HeroInfoModel.onCategoryChanged += OnCategoryChanged;
            // A change to the equipped body, guitar or bandana ID rebuilds the menu; the int
            // argument is ignored because BuildMenu rereads everything from the models.
            m_HeroModel.onBandanaVariationChange += (int variation) => { OnVariationChanged(); };
            m_HeroModel.onBodyVariationChange += (int variation) => { OnVariationChanged(); };
            m_HeroModel.onGuitarVariationChange += (int variation) => { OnVariationChanged(); };

            // Currency labels are set once here and then on each change event, so they stay
            // current even while the menu is hidden.
            m_CurrencyModel.onHardCurrencyChangedEvent += m_MainView.SetPlatinumAmount;
            m_CurrencyModel.onEventPointsChanged += m_MainView.SetEventPoints;
            m_MainView.SetPlatinumAmount(m_CurrencyModel.hardCurrency);
            m_MainView.SetEventPoints(m_CurrencyModel.eventPoints);
            m_MainView.backMenuBtn.onClick.AddListener(OnCloseMenuButtonPressed);

            // Tab indices 0, 1 and 2 match the body, guitar and bandana cases of BuildMenu's
            // switch.
            m_MainView.bodyTab.toggleButton.onClick.AddListener(() => OnCustomizationTypeButtonClicked(0));
            m_MainView.weaponTab.toggleButton.onClick.AddListener(() => OnCustomizationTypeButtonClicked(1));
            m_MainView.bandanaTab.toggleButton.onClick.AddListener(() => OnCustomizationTypeButtonClicked(2));

            // An unlock through any purchase path rebuilds the menu, which replaces the item's buy
            // action with an equip action.
            m_VariationModelList.ForEach(x => x.onVariationUnlocked += model => { OnVariationChanged(); });

            // Find returns the first variation with the Facebook criterion; its unlocked flag
            // decides whether the shop outfit entry is hidden or wired to open the popup.
            VariationModel facebookModel = m_VariationModelList.Find(x => x.variationData.unlockCriteria == Data.HeroVariationData.EUnlockCriteria.Facebook);
            if (facebookModel.unlocked)
            {
                m_MainView.shopOutfitSetObject.SetActive(false);
            }
            else
            {
                m_MainView.shopOutfitSetButton.onClick.AddListener(FacebookButtonClicked);
            }
            // The popup's text and value are filled once here, whether or not the Facebook
            // variation is already unlocked.
            m_MainView.facebookPopup.UpdateInfo();
            m_MainView.SetFacebookValue();
            
            m_MainView.facebookPopup.confirmButton.onClick.AddListener(FacebookConfirmed);
        }

        /// <summary>
        /// Only writes the category; the view rebuild comes through the model's onCategoryChanged
        /// event, handled by OnCategoryChanged.
        /// </summary>
        private void OnCustomizationTypeButtonClicked(int type)
        {
            m_HeroInfoModel.currentCategory = type;
        }

        /// <summary>
        /// Clears the items before BuildMenu because the Build methods index customizationViewList
        /// by data position and would otherwise read items left from the previous category.
        /// </summary>
        private void OnCategoryChanged(int category)
        {   
            m_MainView.SetCategory(category);
            m_MainView.ClearItems();
            BuildMenu();
        }

        /// <summary>
        /// Also triggered by unlock and equip events that can arrive while the menu is hidden; in
        /// that case BuildMenu returns at once and the menu is rebuilt on the next open.
        /// </summary>
        private void OnVariationChanged()
        {
            m_MainView.ClearItems();
            BuildMenu();
        }

        /// <summary>
        /// Counts, per list, the models with shouldNotify set and passes the three counts to the
        /// tab badges; for example, two notifying bodies and nothing else gives (2, 0, 0).
        /// </summary>
        private void SetTabNotifyIcons()
        {
            int bodyVariationNotifications = 0;
            for (int i = 0; i < m_BodyVariationDataList.Count; i++)
            {
                BodyVariationData bodyVariationData = m_BodyVariationDataList[i];
                VariationModel model = m_VariationModelList.Find(x => x.variationData == bodyVariationData);
                if (model.shouldNotify)
                {
                    bodyVariationNotifications++;
                }
            }

            int guitarVariationNotifications = 0;
            for (int i = 0; i < m_GuitarVariationDataList.Count; i++)
            {
                GuitarVariationData guitarVariationData = m_GuitarVariationDataList[i];
                VariationModel model = m_VariationModelList.Find(x => x.variationData == guitarVariationData);
                if (model.shouldNotify)
                {
                    guitarVariationNotifications++;
                }
            }

            int bandanaVariationNotifications = 0;
            for (int i = 0; i < m_BandanaVariationDataList.Count; i++)
            {
                BandanaVariationData bandanaVariationData = m_BandanaVariationDataList[i];
                VariationModel model = m_VariationModelList.Find(x => x.variationData == bandanaVariationData);
                if (model.shouldNotify)
                {
                    bandanaVariationNotifications++;
                }
            }

            m_MainView.SetTabNotifyIcons(bodyVariationNotifications, guitarVariationNotifications, bandanaVariationNotifications);
        }

        private void BuildMenu()
        {
            // Nothing is built while the view's GameObject is inactive; OnOpenMenu shows the view
            // first so that the rebuild on opening goes through.
            if (!m_MainView.gameObject.activeSelf)
            {
                return;
            }

            // G15 trims double noise from the percentage: a criticalChance of 0.07 gives
            // 7.000000000000001 after multiplying, which G15 prints as 7, so the label reads 7%.
            string critChanceString = (100.0 * m_HeroModel.criticalChance).ToString("G15") + "%";
            string critDmgString = NumberStringGenerator.GetString(100.0 * m_HeroModel.criticalDamage) + "%";
            string damageString = NumberStringGenerator.GetString(m_HeroModel.tapDamage);

            m_MainView.SetCritChance(critChanceString);
            m_MainView.SetCritDamage(critDmgString);
            m_MainView.SetHeroDamage(damageString);
            m_MainView.SetLevel(m_HeroModel.level.ToString());

            // Badges are counted before the Build calls below, because those calls set hasBeenSeen
            // on notifying models.
            SetTabNotifyIcons();
            // A category other than 0, 1 or 2 leaves the item list empty but still shows the stats
            // above.
            switch (m_HeroInfoModel.currentCategory)
            {
                case 0://body
                    // MakeFirstItem receives the index of each Facebook-criterion entry and then
                    // 0. SetVariation receives the equipped ID, which is a position in this same
                    // list, as OnBodyVariationClicked stores it.
                    for (int i = 0; i < m_BodyVariationDataList.Count; i++)
                    {
                        BuildBody(i);
                        if (m_BodyVariationDataList[i].unlockCriteria == Data.HeroVariationData.EUnlockCriteria.Facebook)
                        {
                            m_MainView.MakeFirstItem(i);
                        }
                    }
                    m_MainView.MakeFirstItem(0);
                    m_MainView.SetVariation(m_HeroModel.currentBodyVariationID);                    
                    break;
                case 1://guitar
                    for (int i = 0; i < m_GuitarVariationDataList.Count; i++)
                    {
                        BuildGuitar(i);
                        if (m_GuitarVariationDataList[i].unlockCriteria == Data.HeroVariationData.EUnlockCriteria.Facebook)
                        {
                            m_MainView.MakeFirstItem(i);
                        }
                    }
                    m_MainView.MakeFirstItem(0);
                    m_MainView.SetVariation(m_HeroModel.currentGuitarVariationID);
                    break;
                case 2://bandana
                    for (int i = 0; i < m_BandanaVariationDataList.Count; i++)
                    {
                        BuildBandana(i);
                        if (m_BandanaVariationDataList[i].unlockCriteria == Data.HeroVariationData.EUnlockCriteria.Facebook)
                        {
                            m_MainView.MakeFirstItem(i);
                        }
                    }
                    m_MainView.MakeFirstItem(0);
                    m_MainView.SetVariation(m_HeroModel.currentBandanaVariationID);
                    break;
            }
        }

        /// <summary>
        /// Adds the item for body entry i and wires its button. The cost shown is the model's
        /// unlockHCRequired for hard-currency items, the data's unlockThreshold for event-point
        /// items, and 0 otherwise. customizationViewList[i] is taken to be the item just added;
        /// this holds only because the list was cleared before the build and entries are added in
        /// index order. Unlocked items equip on click. Locked purchasable items buy and are enabled
        /// through CanAfford. Locked items with any other criterion besides Facebook get no
        /// listener.
        /// </summary>
        private void BuildBody(int i)
        {
            var data = m_BodyVariationDataList[i];
            var model = m_VariationModelList.Find(x => x.variationData == data);

            if (data.unlockCriteria == Data.HeroVariationData.EUnlockCriteria.HardCurrencyPurchase)
            {
                m_MainView.AddItem(data, model.unlocked, model.unlockHCRequired);
            }
            else if (data.unlockCriteria == HeroVariationData.EUnlockCriteria.EventPoint)
            {
                m_MainView.AddItem(data, model.unlocked, data.unlockThreshold);
            }
            else
            {
                m_MainView.AddItem(data, model.unlocked, 0);
            }

            var item = m_MainView.customizationViewList[i];

            item.SetNotify(model.shouldNotify);
            // The badge is set for this build before the model is flagged as seen.
            if (model.shouldNotify)
            {
                model.hasBeenSeen = true;
            }

            if (model.unlocked)
            {
                int index = i;
                item.actionButton.onClick.AddListener(() => OnBodyVariationClicked(index));
            }
            else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrencyPurchase)
            {
                // Once the model reports the unlock through onVariationUnlocked, the resulting
                // rebuild replaces this purchase listener with the equip listener.
                item.actionButton.onClick.AddListener(model.PurchaseWithHardCurrency);
                item.SetEnabled(model.CanAfford());
            }
            else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.EventPoint)
            {
                item.actionButton.onClick.AddListener(model.PurchaseWithEventPoints);
                item.SetEnabled(model.CanAfford());
            }
            else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook)
            {
                item.actionButton.onClick.AddListener(FacebookButtonClicked);
            }
        }

        /// <summary>
        /// Same steps as BuildBody, applied to guitar entry i; equipping writes
        /// currentGuitarVariationID.
        /// </summary>
        private void BuildGuitar(int i)
        {
            var data = m_GuitarVariationDataList[i];
            var model = m_VariationModelList.Find(x => x.variationData == data);

            if (data.unlockCriteria == Data.HeroVariationData.EUnlockCriteria.HardCurrencyPurchase)
            {
                m_MainView.AddItem(data, model.unlocked, model.unlockHCRequired);
            }
            else if (data.unlockCriteria == HeroVariationData.EUnlockCriteria.EventPoint)
            {
                m_MainView.AddItem(data, model.unlocked, data.unlockThreshold);
            }
            else
            {
                m_MainView.AddItem(data, model.unlocked, 0);
            }

            // Index i must refer to the item AddItem just created, as in BuildBody.
            var item = m_MainView.customizationViewList[i];

            item.SetNotify(model.shouldNotify);
            if (model.shouldNotify)
            {
                model.hasBeenSeen = true;
            }

            if (model.unlocked)
            {
                int index = i;
                item.actionButton.onClick.AddListener(() => OnGuitarVariationClicked(index));
            }
            else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrencyPurchase)
            {
                item.actionButton.onClick.AddListener(model.PurchaseWithHardCurrency);
                item.SetEnabled(model.CanAfford());
            }
            else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.EventPoint)
            {
                item.actionButton.onClick.AddListener(model.PurchaseWithEventPoints);
                item.SetEnabled(model.CanAfford());
            }
            else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook)
            {
                item.actionButton.onClick.AddListener(FacebookButtonClicked);
            }
        }

        /// <summary>
        /// Same steps as BuildBody, applied to bandana entry i; equipping writes
        /// currentBandanaVariationID.
        /// </summary>
        private void BuildBandana(int i)
        {
            var data = m_BandanaVariationDataList[i];
            var model = m_VariationModelList.Find (x => x.variationData == data);

            if (data.unlockCriteria == Data.HeroVariationData.EUnlockCriteria.HardCurrencyPurchase)
            {
                m_MainView.AddItem (data, model.unlocked, model.unlockHCRequired);
            }
            else if (data.unlockCriteria == HeroVariationData.EUnlockCriteria.EventPoint)
            {
                m_MainView.AddItem(data, model.unlocked, data.unlockThreshold);
            }
            else
            {
                m_MainView.AddItem(data, model.unlocked, 0);
            }

            // Index i must refer to the item AddItem just created, as in BuildBody.
            var item = m_MainView.customizationViewList[i];

            item.SetNotify(model.shouldNotify);
            if (model.shouldNotify)
            {
                model.hasBeenSeen = true;
            }

            if (model.unlocked)
            {
                int index = i;
                item.actionButton.onClick.AddListener(() => OnBandanaVariationClicked(index));
            }
            else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrencyPurchase)
            {
                item.actionButton.onClick.AddListener(model.PurchaseWithHardCurrency);
                item.SetEnabled(model.CanAfford());
            }
            else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.EventPoint)
            {
                item.actionButton.onClick.AddListener(model.PurchaseWithEventPoints);
                item.SetEnabled(model.CanAfford());
            }
            else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook)
            {
                item.actionButton.onClick.AddListener(FacebookButtonClicked);
            }
        }

        /// <summary>
        /// Only opens the popup; unlocking happens in FacebookConfirmed after the popup's confirm
        /// button is pressed.
        /// </summary>
        private void FacebookButtonClicked()
        {
            m_MainView.facebookPopup.OpenPopup();
        }

        /// <summary>
        /// Returns facebookLink by default, and weiboLink when the best localization for the system
        /// language is simplified or traditional Chinese.
        /// </summary>
        private string GetUrlToOpen()
        {
            string urlToOpen = m_MainView.facebookPopup.facebookLink;

            var bestLocalization = GameClient.Localization.LocalizationLoader.ChooseBestLocalization(Application.systemLanguage);
            if (bestLocalization == GameClient.Localization.ELocalization.chinese || bestLocalization == GameClient.Localization.ELocalization.chineseTraditional)
            {
                urlToOpen = m_MainView.facebookPopup.weiboLink;
            }

            return urlToOpen;
        }

        private void FacebookConfirmed()
        {
            // Without a connection nothing is unlocked; the no-connection popup is shown instead.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                Application.OpenURL(GetUrlToOpen());
                m_MainView.shopOutfitSetObject.SetActive(false);

                // Unlocks, marks as seen and equips every Facebook-criterion entry in each list.
                // If a list holds several such entries, the last one ends up equipped.
                for (int i = 0; i < m_BodyVariationDataList.Count; i++)
                {
                    BodyVariationData bodyVariationData = m_BodyVariationDataList[i];
                    if (bodyVariationData.unlockCriteria == Data.HeroVariationData.EUnlockCriteria.Facebook )
                    {
                        VariationModel model = m_VariationModelList.Find(x => x.variationData == bodyVariationData);
                        model.UnlockVariation();
                        model.hasBeenSeen = true;
                        m_HeroModel.currentBodyVariationID = i;
                    }
                }

                for (int i = 0; i < m_BandanaVariationDataList.Count; i++)
                {
                    BandanaVariationData bandanaVariationData = m_BandanaVariationDataList[i];
                    if (bandanaVariationData.unlockCriteria == Data.HeroVariationData.EUnlockCriteria.Facebook)
                    {
                        VariationModel model = m_VariationModelList.Find(x => x.variationData == bandanaVariationData);
                        model.UnlockVariation();
                        model.hasBeenSeen = true;
                        m_HeroModel.currentBandanaVariationID = i;
                    }
                }

                for (int i = 0; i < m_GuitarVariationDataList.Count; i++)
                {
                    GuitarVariationData guitarVariationData = m_GuitarVariationDataList[i];
                    if (guitarVariationData.unlockCriteria == Data.HeroVariationData.EUnlockCriteria.Facebook)
                    {
                        VariationModel model = m_VariationModelList.Find(x => x.variationData == guitarVariationData);
                        model.UnlockVariation();
                        model.hasBeenSeen = true;
                        m_HeroModel.currentGuitarVariationID = i;
                    }
                }

                m_MainView.facebookPopup.ClosePopup();
            }
            else
            {
                // OnShowNoConnectionClicked removes this listener, so once OK is pressed the
                // button no longer carries a handler from this path.
                m_MainView.noConnectionPopup.okButton.onClick.AddListener(OnShowNoConnectionClicked);
                m_MainView.facebookPopup.ClosePopup();
                m_MainView.noConnectionPopup.OpenPopup();
            }
        }

        private void OnShowNoConnectionClicked()
        {
            m_MainView.noConnectionPopup.ClosePopup();
            m_MainView.noConnectionPopup.okButton.onClick.RemoveListener(OnShowNoConnectionClicked);
        }

        /// <summary>
        /// Equips the body at index. The stored ID is the position in m_BodyVariationDataList,
        /// matching what BuildMenu passes to SetVariation. The menu refresh is left to the
        /// constructor's onBodyVariationChange handler.
        /// </summary>
        private void OnBodyVariationClicked(int index)
        {
            var data = m_BodyVariationDataList[index];
            var model = m_VariationModelList.Find(x => x.variationData == data);

            model.hasBeenSeen = true;

            m_HeroModel.currentBodyVariationID = index;
        }

        /// <summary>
        /// Guitar counterpart of OnBodyVariationClicked; the stored ID is the position in
        /// m_GuitarVariationDataList.
        /// </summary>
        private void OnGuitarVariationClicked(int index)
        {
            var data = m_GuitarVariationDataList[index];
            var model = m_VariationModelList.Find(x => x.variationData == data);

            model.hasBeenSeen = true;

            m_HeroModel.currentGuitarVariationID = index;
        }

        /// <summary>
        /// Bandana counterpart of OnBodyVariationClicked; the stored ID is the position in
        /// m_BandanaVariationDataList.
        /// </summary>
        private void OnBandanaVariationClicked(int index)
        {
            var data = m_BandanaVariationDataList[index];
            var model = m_VariationModelList.Find(x => x.variationData == data);

            model.hasBeenSeen = true;

            m_HeroModel.currentBandanaVariationID = index;
        }

        /// <summary>
        /// Goes through the model so that OnCloseMenu runs via onCloseMenuEvent, the same path
        /// HeroMenuController.HideView takes.
        /// </summary>
        private void OnCloseMenuButtonPressed()
        {
            m_HeroInfoModel.CloseMenu();
        }

        /// <summary>
        /// Shows the view before rebuilding, since BuildMenu does nothing while the view is
        /// inactive; the previously selected category is kept.
        /// </summary>
        private void OnOpenMenu()
        {
            m_MainView.ShowView();
            OnCategoryChanged(m_HeroInfoModel.currentCategory);
        }

        /// <summary>
        /// Refreshes call-to-action notifications first, so the variation badge fed by
        /// onVariationNotify reflects variations marked as seen while this menu was open.
        /// </summary>
        private void OnCloseMenu()
        {
            m_DataContainer.callToActionModel.UpdateNotifications();
            m_MainView.HideView();
        }
    }
}
