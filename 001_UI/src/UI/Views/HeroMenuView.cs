using System;
using System.Collections.Generic;
using Data;
using GameClient.Localization.UI;
using UI.Models;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The hero menu: the hero's own upgrade row, one row per hero skill, the buy amount toggle and
    /// the button to the hero customization screen.
    /// </summary>
    public class HeroMenuView : MonoBehaviour
    {
        /// <summary>
        /// Model information to populate the view
        /// </summary>
        public class ViewData
        {
            public HeroMenuItemView.ViewData heroViewData = new HeroMenuItemView.ViewData();
            public List<HeroMenuItemView.ViewData> skillViewDataList = new List<HeroMenuItemView.ViewData>();
            public string denomination = string.Empty;

            /// <summary>
            /// Fills the hero row from the model; the hero's name is left as it was set. The skill
            /// list only gets one entry per skill here, which the controller then fills.
            /// </summary>
            public void ModelToView(HeroModel model, MenuModel.EDenomination buyAmount, List<SkillModel> skillModels, double softCurrency)
            {
                heroViewData.level = model.level;
                heroViewData.nextLevelCost = NumberStringGenerator.GetString(model.nextLevelCost);
                heroViewData.bonusAdded = NumberStringGenerator.GetString(model.tapDmgAdded);
                heroViewData.info = NumberStringGenerator.GetString(model.tapDamage);
                heroViewData.canAfford = softCurrency >= model.nextLevelCost;
                heroViewData.playerLevelReached = true;

                // Any amount other than max shows as "x" followed by its value, e.g. x10.
                denomination = buyAmount != MenuModel.EDenomination.max ? "x" + (int)buyAmount : "$[89]";

                while (skillViewDataList.Count < skillModels.Count)
                {
                    skillViewDataList.Add(new HeroMenuItemView.ViewData());
                }
            }
        }

        public Button closeBtn;
        public Button amountToggleBtn;
        public LocalizedText denominationText;
        public Button customizeHeroButton;
        public GameObject variationNotifyIcon;
        public LocalizedText variationNotifyText;
        /// <summary>
        /// The hero's own row; its upgrade button levels the hero.
        /// </summary>
        public HeroMenuItemView heroItemView;
        public LocalizedText damageAddedText;
        public Transform skillContainer;
        public HeroMenuItemView skillItemPrefab;
        public PurchaseVFX purchaseVFX;
        public UnlockEffectView unlockEffect;

        [NonSerialized]
        public List<HeroMenuItemView> heroSkillItemList = new List<HeroMenuItemView>();

        public Button upgradeButton
        {
            get { return heroItemView.upgradeButton; }
        }

        public void Init()
        {
            heroSkillItemList = new List<HeroMenuItemView>();
        }

        public void AddHeroSkillView(SkillData skillData)
        {
            HeroMenuItemView skillItem = Instantiate(skillItemPrefab);
            skillItem.transform.SetParent(skillContainer, false);
            skillItem.skillImage.sprite = skillData.skillGraphic;
            heroSkillItemList.Add(skillItem);
        }

        /// <summary>
        /// Opening the menu also brings back the buy amount toggle hidden on the way to the
        /// customization screen.
        /// </summary>
        public void ShowView()
        {
            SetMultiplierVisible(true);
            gameObject.SetActive(true);
        }

        public void HideView()
        {
            gameObject.SetActive(false);
        }

        public void SetMultiplierVisible(bool visible)
        {
            amountToggleBtn.gameObject.SetActive(visible);
        }

        public void SetVariationNotification(int newVariations)
        {
            variationNotifyIcon.SetActive(newVariations > 0);
            variationNotifyText.SetTemplateText(newVariations.ToString());
        }

        /// <summary>
        /// Skill rows are paired with the data by index; data past the last row is not shown.
        /// </summary>
        public void UpdateView(ViewData viewData)
        {
            heroItemView.UpdateView(viewData.heroViewData);
            damageAddedText.SetTemplateText("+" + viewData.heroViewData.bonusAdded);
            denominationText.SetTemplateText(viewData.denomination);

            for (int i = 0; i < heroSkillItemList.Count && i < viewData.skillViewDataList.Count; i++)
            {
                heroSkillItemList[i].UpdateView(viewData.skillViewDataList[i]);
            }
        }

        public void UpdateHeroSkillView(int index, HeroMenuItemView.ViewData viewData)
        {
            heroSkillItemList[index].UpdateView(viewData);
        }

        public void PlayUnlockEffect()
        {
            unlockEffect.ResetEffect();
        }
    }
}
