namespace UI.Models
{
    /// <summary>
    /// What the fight on stage is doing. Idle and Boss are the states a daily challenge hands back
    /// to: Idle is the regular progression, and Boss the stage boss, whose case also checks whether
    /// the stage ends an era.
    /// </summary>
    public enum EGameplayState
    {
        Progression,
        MiniBoss,
        MainBoss,
        Grind,
        DailyProgression,
        DailyBoss,
        Idle = Progression,
        Boss = MainBoss,
    }
}
