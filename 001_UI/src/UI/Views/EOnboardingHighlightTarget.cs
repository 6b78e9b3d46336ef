namespace UI.Views
{
    /// <summary>
    /// The UI elements the onboarding pointer can point at.
    /// </summary>
    public enum EOnboardingHighlightTarget
    {
        HeroUpgrade,
        HeroQuickbuy,
        SidekickUpgrade,
        SidekickQuickbuy,
        HeroAbility,
        EncoreButton,
        FightButton,
        BonusMultiplierButton,
        StageUpgrade,
    }
}
