/*
 * Links one in-game store achievement to its platform identifiers: one iOS ID and separate dev and
 * prod Android IDs. All are set in the inspector and read-only to other code.
 */
using UnityEngine;

namespace Data
{
  public class StoreAchievementData : ScriptableObject
  {
    [SerializeField]  private StoreAchievementData.StoreAchievement m_StoreAchievement;
    [SerializeField]  private string m_IOSAchievementID;
    [SerializeField]  private string m_AndroidDevAchievementID;
    [SerializeField]  private string m_AndroidProdAchievementID;

    public StoreAchievementData.StoreAchievement storeAchievement { get { return this.m_StoreAchievement; } }

    public string iOSAchievementID { get { return this.m_IOSAchievementID; } }
    public string androidDevAchievementID { get { return this.m_AndroidDevAchievementID; } }
    public string androidProdAchievementID { get { return this.m_AndroidProdAchievementID; } }

    /// <summary>
    /// Values are implicit integers from 0 that get saved into assets, so new members go at the end
    /// to keep existing assets pointing at the same achievement.
    /// </summary>
    public enum StoreAchievement
    {
      firstEncoreKey,

      twentyFiveOutfits,
      gig500,
      play7Days,
      tap500000times,
      bandmate250,
      criticalHits500,
      rockules500,
      twentyFiveStageUpgrades,
      defeat250000Monsters
    }
  }
}
