namespace UI.Views
{
    /// <summary>
    /// The quick-buy button that levels the hero without opening the hero menu.
    /// </summary>
    public class QuickBuyMainHeroView : QuickBuyView
    {
    }
}
