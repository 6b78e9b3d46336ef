namespace UI.Models.OnboardingSequences
{
    /// <summary>
    /// The events onboarding sequences send to the onboarding controller: pointers to show or hide,
    /// popups to open and popup buttons to connect.
    /// </summary>
    public enum EOnboardingSequenceLabel
    {
        ShowStartTapping,
        HideStartTapping,
        HighlightUpgradeMainHero,
        HighlightMainHeroQuickbuy,
        HighlightFirstSidekick,
        HighlightSidekickQuickbuy,
        HighlightPlayerSkill,
        HighlightEncoreButton,
        HighlightStageUpgrade,
        HighlightFightBossButton,
        HighlightBonusMultiplier,
        HideOnboardingPointer,
        ShowFailBossPopup,
        ShowSidekickBurnoutPopup,
        ShowEncorePopup,
        ShowConsumablesPopup,
        ShowMaxInventoryPopup,
        ShowSidekickPopup,
        ShowIdleGoldPopup,
        ShowRateGamePopup,
        ConnectConfirmButton,
        ConnectDeclineButton,
        OpenRateGame,
    }
}
