using UnityEngine;

namespace Data
{
  /// <summary>
  /// Designer-edited settings for the generated tournament opponents: their names, how far they
  /// get and how their progress is spread over the day in bursts.
  /// </summary>
  public class ArtificialOpponentData : ScriptableObject
  {
    /// <summary>
    /// One screen name per line.
    /// </summary>
    public TextAsset screenNames;
    /// <summary>
    /// Sampled at a random point in 0..1; the result scales the tournament difficulty into an
    /// opponent's highest level.
    /// </summary>
    public AnimationCurve opponentMaxLevelDistribution;
    public int lowestMaximumLevel;
    public int minNumberOfBurstsPerDay;
    public int maxNumberOfBurstsPerDay;
    public int levelsPerBonusBurst;
    /// <summary>
    /// Each burst holds this many times the levels of the one before it.
    /// </summary>
    public float growthConstant;
    public int minBurstDurationInSeconds;
    public int maxBurstDurationInSeconds;
    public float minSecondsPerLevel;
    public float maxSecondsPerLevel;
  }
}
