using UnityEngine;

namespace Data
{
  /// <summary>
  /// Designer-edited settings of the rift's satyr: when it appears, how long it stays, what it
  /// gives, and the texts and icons of its ad offers.
  /// </summary>
  public class RiftData : ScriptableObject
  {
    /// <summary>
    /// Seconds of play between two satyrs, picked at random in this range.
    /// </summary>
    public float minSpawnTime;
    public float maxSpawnTime;
    /// <summary>
    /// Seconds a satyr stays to be tapped.
    /// </summary>
    public float activeTime;
    /// <summary>
    /// The chance in 0..1 that a tapped satyr offers an ad reward instead of its gift.
    /// </summary>
    public float adOfferChance;
    public int hardCurrencyReward;
    /// <summary>
    /// Gold rewards, in drops of the current stage's enemy gold: the plain gift and the ad offer.
    /// </summary>
    public double softCurrencyReward;
    public double softCurrencyAdReward;
    public string queryDialogText = string.Empty;
    public string claimDialogText = string.Empty;
    public string queryRareConsummableRewardText = string.Empty;
    public Sprite hcIcon;
    public Sprite scIcon;
  }
}
