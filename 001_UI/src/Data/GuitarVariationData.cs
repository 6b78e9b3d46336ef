namespace Data
{
  /// <summary>
  /// A designer-edited asset for one guitar the hero can play.
  /// </summary>
  public class GuitarVariationData : HeroVariationData
  {
  }
}
