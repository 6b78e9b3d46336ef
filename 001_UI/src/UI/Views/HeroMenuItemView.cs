/*
 * Turns a skill model into display values and pushes them onto one hero skill row. Callers fill a
 * ViewData with ModelToView, passing the player's level, and then hand it to UpdateView.
 * UpdateView writes the texts, the status label and the upgrade button's state. ViewData is plain
 * data, so one instance can be refilled and reused between the two calls.
 */
using GameClient.Localization.UI;
using HfxLocalization.UI;
using UI.Models;
using UI.Style;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class HeroMenuItemView : MenuItemView
    {
        public class ViewData
        {
            public string itemName;
            public string info;
            public int level;
            public string nextLevelCost;
            public string bonusAdded;
            public bool canAfford;
            public bool playerLevelReached;
            public int unlockLevel;
            public bool maxLevelReached;

            /// <summary>
            /// Derives every display value from the model. Locked skills show the starting bonus
            /// and a reduced base cost instead of the current bonus and the next level cost.
            /// </summary>
            public void ModelToView(SkillModel model, int playerLevel)
            {
                itemName = model.skillName;
                level = model.level;

                // Instant damage bonuses are shown as raw numbers and other effects as
                // percentages, so a current bonus of 0.25 is formatted as 25.
                if (Data.SkillData.ESkillEffect.InstantDamage == model.skillData.skillEffect)
                {
                    info = string.Format(
                            TextLocalizationHelper.ExpandLocPlaceholders(model.info), model.isUnlocked ? model.currentBonus : model.skillData.startingBonus);
                }
                else
                {
                    info = string.Format(
                        TextLocalizationHelper.ExpandLocPlaceholders(model.info), model.isUnlocked ? 100 * model.currentBonus : 100 * model.skillData.startingBonus);
                }
             
                canAfford = model.canAfford;
                playerLevelReached = playerLevel >= model.skillData.unlockLevel;
                unlockLevel = model.skillData.unlockLevel;

                if (model.isUnlocked)
                {
                    // A max level of zero or less means no cap, so the flag stays false. With a
                    // max level of 10, it turns true only at level 10. It is assigned only on this
                    // branch.
                    maxLevelReached = model.skillData.maxLevel > 0 && model.level == model.skillData.maxLevel;
                    nextLevelCost = NumberStringGenerator.GetString(model.nextLevelCost);
                    bonusAdded = NumberStringGenerator.GetString(100 * model.bonusIncrement);
                }
                else
                {
                    // Before unlock, the cost shown is the base cost times the reduction factor,
                    // and the bonus slot carries the unlock level as text.
                    nextLevelCost = NumberStringGenerator.GetString(model.baseCost * model.upgradeCostReduction);
                    bonusAdded = model.unlockLevel.ToString();
                }
            }
        }

        public Image skillImage;

        public Button upgradeButton;
        public LocalizedText upgradeCostText;
        public GameObject upgradeCostGameObjectRoot;
        public ButtonColorizer upgradeButtonColorizer;
        public LocalizedText itemNameText;
        public LocalizedText itemLevelText;
        public LocalizedText infoText;
        public LocalizedText labelText;

        public void UpdateView(ViewData viewData)
        {
            itemNameText.SetTemplateText(viewData.itemName);
            infoText.SetTemplateText(viewData.info);
            itemLevelText.SetTemplateText("$[8] " + viewData.level);
            upgradeCostGameObjectRoot.SetActive(!viewData.maxLevelReached);
            upgradeCostText.SetTemplateText(viewData.nextLevelCost);

            // Level 0 means the skill is not bought yet. The label then shows either the ready
            // token, or the locked token followed by the required player level.
            if (viewData.level > 0)
            {
                labelText.SetTemplateText(viewData.maxLevelReached ? "$[456]" : "$[10]");
            }
            else
            {
                if (viewData.playerLevelReached)
                {
                    labelText.SetTemplateText("$[530]");
                }
                else
                {
                    labelText.SetTemplateText("$[866] " + viewData.unlockLevel);
                }
            }

            // The click state and the colour palette use the same condition, so an unaffordable or
            // maxed skill is greyed out and cannot be pressed.
            upgradeButton.interactable = viewData.canAfford && !viewData.maxLevelReached;
            upgradeButtonColorizer.palletKey = viewData.canAfford && !viewData.maxLevelReached
                ? ButtonPallet.EKey.HereoUpgradeAvailable
                : ButtonPallet.EKey.HereoUpgradeNotAvailable;
        }
    }
}
