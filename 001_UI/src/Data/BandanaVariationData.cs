namespace Data
{
  /// <summary>
  /// A designer-edited asset for one bandana the hero can wear.
  /// </summary>
  public class BandanaVariationData : HeroVariationData
  {
  }
}
