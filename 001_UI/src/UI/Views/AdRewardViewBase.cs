/*
 * Base for the ad reward popups. It holds the context text, two character images and two
 * alternative reward layouts, and SetDialogData fills exactly one of the layouts.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views
{
    public abstract class AdRewardViewBase : PopupBaseView
    {
        [System.Serializable]
        public struct CurrencyRewardComponents
        {
            public GameObject root;
            public Image iconImage;
            public LocalizedText amountText;
        }

        [System.Serializable]
        public struct ConsumableRewardComponents
        {
            public GameObject root;
            public Image iconImage;
            public LocalizedText nameText;
            public LocalizedText descriptionText;
        }

        public LocalizedText contextText;
        public GameObject satyrImage;
        public GameObject prometheusImage;

        public CurrencyRewardComponents currencyReward;
        public ConsumableRewardComponents consumableReward;

        /// <summary>
        /// hasSubstring chooses the consumable layout (name plus description) over the currency
        /// layout (amount text); only the chosen root stays active. subString is read only in the
        /// consumable case.
        /// </summary>
        public void SetDialogData(
            string text,
            string rewardText, Sprite rewardIcon,
            bool isSatyr, bool hasSubstring, string subString = null)
        {
            contextText.SetTemplateText(text);

            // The two character images are always set opposite to each other, so exactly one is
            // visible.
            satyrImage.SetActive(isSatyr);
            prometheusImage.SetActive(!isSatyr);

            consumableReward.root.SetActive(hasSubstring);
            currencyReward.root.SetActive(!hasSubstring);

            if (hasSubstring)
            {
                // overrideSprite replaces the shown icon without changing the Image's assigned
                // sprite.
                consumableReward.iconImage.overrideSprite = rewardIcon;
                consumableReward.nameText.SetTemplateText(rewardText);
                consumableReward.descriptionText.SetTemplateText(subString);
            }
            else
            {
                currencyReward.iconImage.overrideSprite = rewardIcon;
                currencyReward.amountText.SetTemplateText(rewardText);
            }
        }
    }
}
