/*
 * Builds a display snapshot of a sidekick model and pushes it onto one menu row's widgets. The
 * ViewData constructor copies the hero name and skill sprites once and then calls UpdateViewModel,
 * which refreshes every changing field. UpdateView reads only the ViewData and never the model, so
 * UpdateViewModel must run before each UpdateView for the row to show current state. The level-up
 * button's enabled state and palette come from affordability, burnout and whether the next
 * purchase unlocks a skill.
 */
using UI.Models;
using UnityEngine;
using UnityEngine.UI;
using UI.Style;
using System;
using System.Collections.Generic;
using GameClient.Localization.UI;

namespace UI.Views
{
    /// <summary>
    /// ResetUnlockEffect fetches an UnlockEffectView with GetComponent, and this attribute makes
    /// Unity add one alongside this component.
    /// </summary>
    [RequireComponent(typeof(UnlockEffectView))]
    public sealed class SidekickMenuItemView : MonoBehaviour
    {
        public class ViewData
        {
            public bool canAfford, isBurnedOut, isVisible, nextLevelSkill, burnoutComplete;
            public string heroName, dps, level, timerText;
            public float nextSkillPercentage;
            public string nextLevelCost, damageAdded;
            public int reviveCost;
            public Sprite heroImage;
            public List<Sprite> skillImages;

            public ViewData(SidekickModel model)
            {
                heroName = model.heroName;
                // Skill sprites are gathered only here, so UpdateViewModel never reflects later
                // changes to the model's skill list.
                skillImages = new List<Sprite>(model.skillList.Count);
                for (int i = 0; i < model.skillList.Count; ++i)
                {
                    skillImages.Add(model.skillList[i].skillGraphic);
                }
                UpdateViewModel(model);
            }

            public void UpdateViewModel(SidekickModel model)
            {
                level = model.level.ToString();
                // At level 0 a fixed localization token replaces the damage text; above it the
                // text is "+" followed by the formatted damage and another token.
                damageAdded = model.level == 0 ? "$[863]" : "+" + NumberStringGenerator.GetString(model.damageAdded) + " $[800]";
                // Above level 0 the unbought graphic marks a burned out sidekick; at level 0 it
                // marks one the player cannot yet afford.
                if (model.level > 0)
                {
                    heroImage = model.isBurnedOut ? model.unboughtGraphic : model.boughtGraphic;
                }
                else
                {
                    heroImage = (!model.canAfford) ? model.unboughtGraphic : model.boughtGraphic;
                }
                isVisible = model.isVisible;
                canAfford = model.canAfford;
                isBurnedOut = model.isBurnedOut;
                // Only a remaining time of exactly zero counts as a finished burnout.
                burnoutComplete = model.burnoutTimeRemaining.TotalSeconds == 0;
                // The hours, minutes and seconds components are each padded to two digits, so 3725
                // seconds remaining shows "01:02:05".
                timerText = string.Format("{0:D2}:{1:D2}:{2:D2}", model.burnoutTimeRemaining.Hours, model.burnoutTimeRemaining.Minutes, model.burnoutTimeRemaining.Seconds);
                reviveCost = model.reviveCost;
                nextLevelSkill = false;

                // Flags the row when any skill unlocks in the range above the current level up to
                // level plus nextLevelIncrement: at level 10 with an increment of 5, a skill
                // unlocking at 15 sets the flag but one at 10 does not.
                for (int i = 0; i < model.skillList.Count; ++i)
                {
                    if (model.skillList[i].unlockLevel > model.level &&
                        model.skillList[i].unlockLevel <= model.level + model.nextLevelIncrement)
                    {
                        nextLevelSkill = true;
                        break;
                    }
                }

                nextSkillPercentage = model.GetNextSkillProgress();
                // A zero percentage shows the literal "0" instead of going through the number
                // formatter.
                dps = model.dpsPercentage == 0 ? "0" : NumberStringGenerator.GetString(model.dpsPercentage);
                nextLevelCost = NumberStringGenerator.GetString(model.nextLevelCost);
            }
        }

        public GameObject backgroundBlank;
        public GameObject activeContent;
        public Button lvlUpBtn;
        public ButtonColorizer lvlUpBtnColorizer;
        public Button heroBtn;
        public GameObject costRootObject;
        public LocalizedText upgradeCostText;
        public LocalizedText dpsAddedText;
        public Image skillLevelUp;
        public Image heroGraphic;
        public LocalizedText centeredText;
        public LocalizedText dpsText;
        public LocalizedText lvlText;
        public string reviveLocString = "#REVIVE";
        public float skillRotationMin = -160;
        public float skillRotationMax = 0;
        public Image costImage;
        public Image burnoutX;
        public Sprite goldSprite, platinumSprite;
        public LocalizedText burnoutTimerText;

        public void UpdateView(ViewData data)
        {
            // The blank background and the active content are always toggled opposite to each
            // other.
            backgroundBlank.SetActive(!data.isVisible);
            activeContent.SetActive(data.isVisible);
            // Both text fields get the same text; the next two lines decide which one is shown.
            dpsAddedText.SetTemplateText(data.isBurnedOut ? reviveLocString : data.damageAdded);
            centeredText.SetTemplateText(data.isBurnedOut ? reviveLocString : data.damageAdded);
            centeredText.gameObject.SetActive(data.isBurnedOut && data.burnoutComplete);
            dpsAddedText.gameObject.SetActive(!centeredText.gameObject.activeSelf);
            // A burned out row shows the revive cost as a plain integer, while others show the
            // formatted next-level cost.
            upgradeCostText.SetTemplateText(!data.isBurnedOut ? data.nextLevelCost : data.reviveCost.ToString());
            costRootObject.gameObject.SetActive(dpsAddedText.gameObject.activeSelf);
            dpsText.SetTemplateText(data.dps);
            lvlText.SetTemplateText(data.level);
            heroGraphic.sprite = data.heroImage;
            costImage.sprite = !data.isBurnedOut ? goldSprite : platinumSprite;
            burnoutX.gameObject.SetActive(data.isBurnedOut);
            // The timer shows only while a burnout is still counting down.
            burnoutTimerText.gameObject.SetActive(data.isBurnedOut && !data.burnoutComplete);
            burnoutTimerText.SetTemplateText(data.timerText);
            // The fill is the progress to the next skill, 0 to 1, as on the quick buy view.
            skillLevelUp.fillAmount = data.nextSkillPercentage;

            // The palette checks are ordered: an unaffordable row is Inactive even if burned out,
            // and a burned out row is NegativeActive even if a skill is about to unlock.
            lvlUpBtn.interactable = data.canAfford;

            if (!data.canAfford)
            {
                lvlUpBtnColorizer.palletKey = ButtonPallet.EKey.Inactive;
            }
            else if (data.isBurnedOut)
            {
                lvlUpBtnColorizer.palletKey = ButtonPallet.EKey.NegativeActive;
            }
            else if (data.nextLevelSkill)
            {
                lvlUpBtnColorizer.palletKey = ButtonPallet.EKey.Upgrade;
            }
            else
            {
                lvlUpBtnColorizer.palletKey = ButtonPallet.EKey.PositiveActive;
            }
        }

        public void ResetUnlockEffect()
        {
            GetComponent<UnlockEffectView>().ResetEffect();
        }
    }
}
