/*
 * Pairs one tracked statistic type with the label text shown for it, and exposes both only through
 * getters.
 */
using UnityEngine;

namespace Data
{
  public class StatTrackingData : ScriptableObject
  {
    /// <summary>
    /// SerializeField lets Unity save these private fields and edit them in the inspector, while
    /// the properties below keep them read-only to other code.
    /// </summary>
    [SerializeField] private StatTrackingData.EStatType m_StatType;
	[SerializeField] private string m_LabelString;

	public StatTrackingData.EStatType statType { get { return this.m_StatType; } }
	public string labelString { get { return this.m_LabelString; } }

    /// <summary>
    /// Members take implicit values from 0 in declaration order, and Unity stores enum fields in
    /// assets as those integers. Inserting, removing or reordering a member shifts every later
    /// value and changes what existing assets mean, so new members belong at the end.
    /// </summary>
    public enum EStatType
	{
		TapCount,
		EnemiesDefeated,
		BossesDefeated,
		GoldenFleecesDefeated,
		CitiesCleared,
		Encores,
		StageUpgradesBought,
        StageUpgradeLevels, 
		BandmatesRecuited,
        BandmateLevels,
        SkillsUsed_Any,
		SkillsUsed_1,
		SkillsUsed_2,
		SkillsUsed_3,
		TotalCoinsCollected,
		MaxCoinsReached,
		MaxBandmateDPS,
		MaxTapDamage,
		TotalDamageDone,
		ConsumablesCollected_Any,
		ConsumablesCollected_1,
		ConsumablesCollected_2,
		ConsumablesCollected_3,
		ConsumablesCollected_4,
		ConsumablesCollected_5,
		OutfitsCollected,
		ConsecutiveDaysPlayed,
		TotalPlaytime,
		IdleAbilitiesUsed,
		MaxFans,
		FansSacrificed,
		SatyrGiftsCollected,
		HighestGigReached,
		HighestRockulesLevel,
		HighestBandmateLevel,
		TotalCriticalStrums,
		VideosWatched,
        DailyDungeonsFinished,
        TapsSidekick1,
        TapsSidekick2,
        TapsSidekick3,
        TapsSidekick4,
        TapsSidekick5,
        TapsSidekick6,
        TapsSidekick7,
        TapsSidekick8,
        TapsSidekick9,
        TapsSidekick10,
        TapsSidekick11,
        TapsSidekick12,
        ErasCleared,
        MoneyEarned,
        TotalCriticalSkillUsage,
        TotalSidekickSkillUsage,
        TotalInstantSkillUsage,
        bought_perks,
        upgraded_perks,
        consumableUsed,
        consumableUsedGoldTap,
        consumableUsedInstantBossKill,
        consumableUsedExtraFleece,
        consumableUsedResetCooldowns,
        consumableUsedDamageMultiplier,
        IncrementalUpgradesPurchased
  }
  }
}
