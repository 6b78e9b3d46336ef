using UnityEngine;

namespace Data
{
  /// <summary>
  /// Designer-edited settings of the idle bonus: the gold multiplier, how long it runs and the texts
  /// and icons of the ad dialog that offers and grants it.
  /// </summary>
  public class IdleAbilityData : ScriptableObject
  {
    public double multiplier = 1d;
    public double durationInSeconds;
    public string queryDialogText = string.Empty;
    public string queryDialogRewardText = string.Empty;
    public Sprite queryDialogRewardIcon;
    public string claimDialogText = string.Empty;
    public string claimDialogRewardText = string.Empty;
    public Sprite claimDialogRewardIcon;
  }
}
