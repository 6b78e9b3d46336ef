namespace Data
{
  /// <summary>
  /// A designer-edited asset for one shirt the hero can wear.
  /// </summary>
  public class BodyVariationData : HeroVariationData
  {
  }
}
