using GameClient.Localization.UI;
using UI.Style;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The quick-buy button that levels the last bought sidekick without opening the sidekick
    /// menu; it shows that sidekick's picture.
    /// </summary>
    public class QuickBuySidekickView : MonoBehaviour
    {
        public Button levelUpButton;
        public ButtonColorizer levelUpButtonColorizer;
        public Image sidekickImage;
        public LocalizedText levelsText;
        /// <summary>
        /// Fills up towards the sidekick's next skill unlock.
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
        public void UpdateView(Sprite graphic, bool owned, int nextLevelIncrement, bool canAfford, float skillProgress)
        {
            sidekickImage.sprite = graphic;
            levelsText.SetTemplateText(owned ? "+" + nextLevelIncrement : hireString);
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
