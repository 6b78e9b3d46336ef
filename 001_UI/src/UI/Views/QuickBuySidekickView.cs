using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The quick-buy button that levels the last bought sidekick without opening the sidekick
    /// menu; it shows that sidekick's picture.
    /// </summary>
    public class QuickBuySidekickView : QuickBuyView
    {
        public Image sidekickImage;

        public void UpdateView(Sprite graphic, bool owned, int nextLevelIncrement, bool canAfford, float skillProgress)
        {
            sidekickImage.sprite = graphic;
            UpdateView(owned, nextLevelIncrement, canAfford, skillProgress);
        }
    }
}
