namespace Data
{
  /// <summary>
  /// Serialized by integer value in assets; append new rarities rather than reordering.
  /// </summary>
  public enum EConsumableRarity
  {
    Common, // 0
    Uncommon,
    Rare,
    UltraRare,
  }
}
