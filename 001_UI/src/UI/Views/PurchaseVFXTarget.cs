namespace UI.Views
{
    /// <summary>
    /// Where a purchase effect plays: the upgrade rows of the hero and sidekick menus or the quick
    /// buy buttons.
    /// </summary>
    public enum PurchaseVFXTarget
    {
        HeroUpgrade,
        HeroAbility,
        HeroQuickbuy,
        SidekickUpgrade,
        SidekickQuickbuy,
    }
}
