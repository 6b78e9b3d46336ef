using GameClient.Localization.UI;
using UI.Style;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// A quick-buy button: levels the hero or a sidekick without opening its menu.
    /// </summary>
    public class QuickBuyView : MonoBehaviour
    {
        public Button levelUpButton;
        public ButtonColorizer levelUpButtonColorizer;
        public LocalizedText levelsText;
        /// <summary>
        /// Fills up towards the next skill unlock of the one it levels.
        /// </summary>
        public Image skillProgressImage;
        public PurchaseVFX purchaseVFX;
        public UnlockEffectView unlockEffect;
        public string hireString = "$[863]";

        public void ShowButton()
        {
            gameObject.SetActive(true);
        }

        public void HideButton()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the levels one click buys, or the hire text before the first level.
        /// </summary>
        public void UpdateView(bool owned, int nextLevel, bool canAfford, float skillProgress)
        {
            levelsText.SetTemplateText(owned ? "+" + nextLevel : hireString);
            skillProgressImage.fillAmount = skillProgress;
            levelUpButton.interactable = canAfford;
            levelUpButtonColorizer.palletKey = canAfford ? ButtonPallet.EKey.PositiveActive : ButtonPallet.EKey.Inactive;
        }

        public void PlayUnlockEffect()
        {
            unlockEffect.ResetEffect();
        }
    }
}
