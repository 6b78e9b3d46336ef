using GameClient.Localization.UI;
using UI.Style;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// One owned perk in the rewind menu, with its level and what the next level costs in fans
    /// or in hard currency.
    /// </summary>
    public class PurchasedPerkItemView : MonoBehaviour
    {
        public Button levelUpBtn;
        public ButtonColorizer levelUpBtnColorizer;
        public LocalizedText itemNameText;
        public LocalizedText levelText;
        public LocalizedText upgradeCostText;
        public LocalizedText upgradeHCCostText;

        public void SetPerk(string perkName, int level, int upgradeCost, int upgradeHCCost)
        {
            itemNameText.SetTemplateText(perkName);
            levelText.SetTemplateText("$[8] " + level);
            upgradeCostText.SetTemplateText(upgradeCost.ToString());
            upgradeHCCostText.SetTemplateText(upgradeHCCost.ToString());
        }

        public void SetEnabled(bool canAfford)
        {
            levelUpBtn.interactable = canAfford;
            levelUpBtnColorizer.palletKey = canAfford ? ButtonPallet.EKey.Positive : ButtonPallet.EKey.Negative;
        }
    }
}
