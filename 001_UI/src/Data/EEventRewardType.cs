namespace Data
{
  /// <summary>
  /// Serialized by integer value in assets; append new types rather than reordering. The first
  /// value is also the default an unset reward has.
  /// </summary>
  public enum EEventRewardType
  {
    CommonConsumable, // 0
    UncommonConsumable,
    SoftCurrency,
    HardCurrency,
    EventPoints,
    Fans, // 5
  }
}
