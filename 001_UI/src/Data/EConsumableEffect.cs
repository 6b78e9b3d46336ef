namespace Data
{
  /// <summary>
  /// What a consumable does. Serialized by integer value in assets; append new effects rather than
  /// reordering.
  /// </summary>
  public enum EConsumableEffect
  {
    GoldOnTap, // 0
    TapDamageBoost,
    ExtraFleeceChance,
    ResetCooldowns,
    CritDamage,
    AddLevel, // 5
    AddLevelSidekicks,
    OneTapEnemyKill,
    QuarterOfFans,
    DayOfIdleGold,
    InstantDeath, // 10
    GoldPile,
  }
}
