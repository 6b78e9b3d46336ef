using System;
using System.Collections.Generic;
using Data;
using GameClient.Localization.UI;
using HfxLocalization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The hero customization screen: the hero's stats, the currencies, three category tabs and
    /// the outfit list of the open tab.
    /// </summary>
    public class HeroInfoView : MonoBehaviour
    {
        public Button backMenuBtn;
        public CustomizationTabView bodyTab;
        public CustomizationTabView weaponTab;
        public CustomizationTabView bandanaTab;

        public LocalizedText levelText;
        public LocalizedText heroDamageText;
        public LocalizedText critChanceText;
        public LocalizedText critDamageText;
        public LocalizedText platinumText;
        public LocalizedText eventPointsText;

        public Transform itemContainer;
        public CustomizationItemView itemPrefab;
        public string equipString = "EQUIP";
        public string buyString = "BUY";
        public string facebookString = "FOLLOW";
        public string lockedString = "LOCKED";

        /// <summary>
        /// The shop promotion for the outfit set given for following the game's page.
        /// </summary>
        public GameObject shopOutfitSetObject;
        public Button shopOutfitSetButton;
        public LocalizedText shopOutfitSetValueText;
        /// <summary>
        /// What the follower outfit set is worth in platinum, shown in the promotion and the popup.
        /// </summary>
        public int facebookHCValue;
        public FacebookPopupView facebookPopup;
        public SingleButtonPopupDialogView noConnectionPopup;

        [NonSerialized]
        public List<CustomizationItemView> customizationViewList = new List<CustomizationItemView>();

        public void ShowView()
        {
            gameObject.SetActive(true);
        }

        public void HideView()
        {
            gameObject.SetActive(false);
        }

        public void SetLevel(string level)
        {
            levelText.SetTemplateText(level);
        }

        public void SetHeroDamage(string damage)
        {
            heroDamageText.SetTemplateText(damage);
        }

        public void SetCritChance(string critChance)
        {
            critChanceText.SetTemplateText(critChance);
        }

        public void SetCritDamage(string critDamage)
        {
            critDamageText.SetTemplateText(critDamage);
        }

        public void SetPlatinumAmount(int hardCurrency)
        {
            platinumText.SetTemplateText(hardCurrency.ToString());
        }

        public void SetEventPoints(int eventPoints)
        {
            eventPointsText.SetTemplateText(eventPoints.ToString());
        }

        public void SetFacebookValue()
        {
            shopOutfitSetValueText.SetTemplateText(facebookHCValue.ToString());
            facebookPopup.HCValueText.SetTemplateText(facebookHCValue.ToString());
        }

        /// <summary>
        /// 0 is body, 1 guitar, 2 bandana.
        /// </summary>
        public void SetCategory(int category)
        {
            bodyTab.SetSelected(category == 0);
            weaponTab.SetSelected(category == 1);
            bandanaTab.SetSelected(category == 2);
        }

        public void SetTabNotifyIcons(int bodyCount, int guitarCount, int bandanaCount)
        {
            bodyTab.SetNotify(bodyCount);
            weaponTab.SetNotify(guitarCount);
            bandanaTab.SetNotify(bandanaCount);
        }

        /// <summary>
        /// Appends one outfit to customizationViewList. cost is the price shown on a locked outfit
        /// that can be bought (platinum or event points); 0 shows no price.
        /// </summary>
        public void AddItem(HeroVariationData data, bool unlocked, int cost)
        {
            CustomizationItemView item = Instantiate(itemPrefab);
            item.transform.SetParent(itemContainer, false);

            string effect = string.Format(TextLocalizationHelper.ExpandLocPlaceholders(data.effectString), data.buffAmount);
            item.itemName = data.variationName;
            item.itemIcon.sprite = data.menuSprite;
            item.itemInfoTextEquiped.SetTemplateText(effect);
            item.itemInfoTextUnequiped.SetTemplateText(effect);
            item.isUnlocked = unlocked;

            bool buyable = data.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrencyPurchase
                || data.unlockCriteria == HeroVariationData.EUnlockCriteria.EventPoint;
            bool facebook = data.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook;

            item.costLabelParent.SetActive(!unlocked && cost > 0);
            item.actionButtonCost.SetTemplateText(cost.ToString());
            item.costImage.sprite = data.unlockCriteria == HeroVariationData.EUnlockCriteria.EventPoint ? item.eventPointIcon : item.platIcon;
            item.facebookIndicator.SetActive(!unlocked && facebook);

            string label = lockedString;
            if (unlocked)
            {
                label = equipString;
            }
            else if (buyable)
            {
                label = buyString;
            }
            else if (facebook)
            {
                label = facebookString;
            }
            item.actionButtonText.SetTemplateText(label);

            // Outfits unlocked by progress have nothing to press until they unlock.
            item.SetEnabled(unlocked || buyable || facebook);
            item.SetEquiped(false);
            customizationViewList.Add(item);
        }

        /// <summary>
        /// Only the on-screen order changes; the item keeps its index in customizationViewList.
        /// </summary>
        public void MakeFirstItem(int index)
        {
            customizationViewList[index].transform.SetSiblingIndex(0);
        }

        /// <summary>
        /// Marks the equipped outfit; id is its index in the list.
        /// </summary>
        public void SetVariation(int id)
        {
            for (int i = 0; i < customizationViewList.Count; i++)
            {
                customizationViewList[i].SetEquiped(i == id);
            }
        }

        public void ClearItems()
        {
            for (int i = 0; i < customizationViewList.Count; i++)
            {
                Destroy(customizationViewList[i].gameObject);
            }
            customizationViewList.Clear();
        }
    }
}
