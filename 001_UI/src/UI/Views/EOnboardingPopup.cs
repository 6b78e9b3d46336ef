namespace UI.Views
{
    /// <summary>
    /// The tutorial popups OnboardingView can show.
    /// </summary>
    public enum EOnboardingPopup
    {
        FailBoss,
        FirstEncore,
        Consumables,
        MaxInventory,
        Sidekicks,
        IdleGold,
        SidekickBurnout,
    }
}
