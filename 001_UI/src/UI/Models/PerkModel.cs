/*
 * Tracks one stage perk whose level lives in persistent data, with each level applying a bonus to
 * shared game models reached through the data container. Init applies the whole bonus for the
 * stored level, while each later level-up adds only that level's share, so both match
 * totalBonusAmount. Prices come from the perk tier and a growth curve and are payable in prestige
 * points or hard currency. Hard-currency level-ups are credited to the store item found at
 * construction, and RestorePurchases replays levels the store lists as owned. Unlock and flash
 * notices go out through the view update events.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Online.Controllers;
using Data;
using BelroLix.Domain;
using BelroLix.Houston.DataModel;
using UnityEngine;
using Scripts;

namespace UI.Models
{
	public class PerkModel
	{
		private PerkData m_PerkData;
		/// <summary>
		/// Supplies the base cost used by both purchaseCost and upgradeCost.
		/// </summary>
		public PerkTier m_Tier;
		/// <summary>
		/// Persistent-data key for the level; level reads 0 when nothing is stored.
		/// </summary>
		private string m_KeyLevel = "level";
		private PersistentData m_PersistentData;
		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;
		private IOnlineController m_OnlineService;
		/// <summary>
		/// Stays 0 when no matching store or game item is found, and for perks capped at one level.
		/// </summary>
		private uint m_StoreItemId;

		public PerkModel( PerkData perkData, PerkTier perkTier, PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents, IOnlineController onlineService )
		{
			m_PerkData = perkData;
			m_PersistentData = persistentData;
			m_DataContainer = dCont;
			m_Tier = perkTier;
			m_UpdateEvents = updateEvents;
			m_OnlineService = onlineService;
			// Runs in the constructor, so the online service must already be able to return store
			// data here.
			FetchStoreId();
		}

		public PerkData perkData { get { return m_PerkData; } }

		private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }
		private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
		private List<SkillModel> m_SkillModelList { get { return m_DataContainer.skillModelList; } }
		private ConsumableDropRateModel m_DropRateModel { get { return m_DataContainer.dropRateModel; } }
		private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }

		private void FetchStoreId()
		{
			m_StoreItemId = 0;
			// A max level of 0 means no cap, since LevelUp only stops at a positive max, so only
			// perks capped at exactly 1 skip the lookup.
			if( this.m_PerkData.m_MaxLevel==0 || this.m_PerkData.m_MaxLevel>1)//we need to fetch store info if the level can be greater than one.
			{
				StoreData storeData = m_OnlineService.GetStoreData(DateTime.UtcNow);
				StoreData.Item storeItemForPerk = null;
				// Takes the first item whose parameter values include this perk's hard-currency
				// tag.
				foreach( StoreData.Item item in storeData.database.m_itemDict.Values )
				{
					if( item.paramDict.ContainsValue(this.m_PerkData.unlockHoustonTagForHC) )
					{
						storeItemForPerk=item;
						m_StoreItemId = item.id;//we got the id from the cached store data.
						break;
					}
				}
				if( storeItemForPerk != null ) return;

				//if store data didn't have it, we check the game items
				MSDK.msdk_StoreItem[] gameItems = MSDK.Store_GameItems();
				foreach(MSDK.msdk_StoreItem item in gameItems)
				{
					if( item.args.ContainsValue( this.m_PerkData.unlockHoustonTagForHC ) )
					{
						m_StoreItemId = item.itemId;
						break;
					}
				}
			}
		}

		public void RestorePurchases( List<UserItem> userItems )
		{
			// Only perks the player already owns at least one level of are topped up.
			if( level > 0 )
			{
				// Looked up by the store id found at construction; no match leaves the level
				// alone.
				int storeItemIndex = userItems.FindIndex( x => x.id==m_StoreItemId );
				if( storeItemIndex >= 0 )
				{
					long missing = 0;
					// Example: level 2 and an owned amount of 5 give missing = 3, so three
					// level-ups run, each stopped at the max level if there is one. An amount at
					// or below the level adds nothing.
					if( level < userItems[storeItemIndex].amount )
					{
						missing = userItems[storeItemIndex].amount - level;
					}
					for( int i=0;i<missing;i++ )
					{
						// Calls the private overload, so restored levels are not credited to the
						// store again.
						LevelUp();
					}
				}
			}
		}

		public int level
		{
			get { return m_PersistentData.GetValue( m_KeyLevel, 0 ); }
			private set { m_PersistentData.SetValue( m_KeyLevel, value ); }
		}

		public int purchaseCost
		{ get { return m_Tier.m_Cost; } }

		public int upgradeCost
		{
			get
			{
				// Example: a tier cost of 100, fudge factor 1.5, growth rate 1.2 and level 2 give
				// 100 × 1.5 × 1.44 = 216. The current level is used, so this is the price of the
				// next level.
				float growthRate = (float)m_PerkData.m_CostGrowthRate.GetGrowthRate();
				return Mathf.FloorToInt( m_Tier.m_Cost * m_PerkData.m_FudgeFactor * Mathf.Pow( growthRate, level ) );
			}
		}

		public int upgradeHCCost
		{
			get
			{
				// Ten plus the cube root of the prestige price, floored: a prestige price of 216
				// gives 10 + 6 = 16.
				return Mathf.FloorToInt(10 + Mathf.Pow(upgradeCost,1.0f/3.0f));
			}
		}

		/// <summary>
		/// Compares prestige points with purchaseCost while the perk is unowned, and with
		/// upgradeCost after that.
		/// </summary>
		public bool canAfford
		{ get { return m_DataContainer.progressionModel.prestigePoints >= ( level <= 0 ? purchaseCost : upgradeCost ) ; } }

		/// <summary>
		/// Checks hard currency against upgradeHCCost whatever the level.
		/// </summary>
		public bool canAffordHC
		{get { return m_DataContainer.currencyModel.hardCurrency >= upgradeHCCost;} }

		/// <summary>
		/// Level 1 gives the base amount, and each further level adds the per-level amount; level 0
		/// gives nothing.
		/// </summary>
		public double totalExtraDamage
		{
			get
			{
				if( level == 0 )
				{
					return 0;
				}

				return perkData.m_BaseDamageBonus + ( ( level - 1 ) * perkData.m_DamageBonusPerLevel );
			}
		}

		public double totalBonusAmount
		{
			get
			{
				if( level == 0 )
				{
					return 0;
				}

				// Example: base 0.05 and per-level 0.02 at level 3 give 0.05 + 2 × 0.02 = 0.09,
				// the same sum LevelUp builds one step at a time.
				return perkData.m_BaseBonusAmount + ( ( level - 1 ) * perkData.m_BonusAmountPerLevel );
			}
		}

		/// <summary>
		/// Set on the first unlock and cleared by SendFlash.
		/// </summary>
		public bool flashNeeded { get; private set; }

		public delegate void OnPerkUnlocked( int partNumber );
		public OnPerkUnlocked onPerkUnlocked;
		public OnPerkUnlocked onPerkFlash;

		public void SendFlash()
		{
			if( onPerkFlash != null )
			{
				// The flash is queued on the view update events; flashNeeded is cleared either
				// way, even with no listener.
				m_UpdateEvents.AddEvent( () => onPerkFlash( perkData.stagePartNumber ) );
			}
			flashNeeded = false;
		}

		/// <summary>
		/// Public entry point for buying a level. With hc true, the store item is credited after
		/// the level is raised, using the new level as its amount.
		/// </summary>
		public void LevelUp( bool hc )
		{
			LevelUp();
			if( hc )//Hard Currency was used...
			{
				UserItem storeUserItems = default( UserItem );
				storeUserItems.id = m_StoreItemId;
				storeUserItems.amount = (uint)this.level;
				m_OnlineService.CreditStoreItem( storeUserItems, true, (uint)this.level );
			}
		}

		private bool LevelUp() 
		{
			// A positive max level caps the perk; at the cap nothing changes and false is
			// returned.
			if( m_PerkData.m_MaxLevel > 0 && level >= m_PerkData.m_MaxLevel )
			{
				return false;
			}
			bool success = true;
			level++;
			// The first level counts as the unlock, so telemetry is told, the unlock notice is
			// queued and the flash is flagged.
			if( level == 1 )
			{
				m_DataContainer.telemetryModel.ContentUnlocked( "stage upgrade", m_PerkData.name );

				m_UpdateEvents.AddEvent( () => { onPerkUnlocked( m_PerkData.stagePartNumber ); } );
				flashNeeded = true;
			}
			// Damage multipliers on the hero and on every sidekick are reset on each level-up,
			// whichever buff this perk has.
			m_DataContainer.heroModel.ResetPerkDamageMultiplier();
			m_SidekickModelList.ForEach( x => x.ResetPerkDamageMultiplier() );

			// Each case adds only this level's share: the base amount on reaching level 1 and the
			// per-level amount after that. Reductions subtract and increases add, so the shared
			// fields hold the running total across all perks.
			switch( m_PerkData.m_Buff )
			{
				case PerkData.EPerkBuff.TapDamageMultiplier:
					// No field is changed for this buff; only the multiplier resets above apply.
					break;
				
				case PerkData.EPerkBuff.ExtraCritChance:
					m_DataContainer.heroModel.criticalChance += level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.ExtraCritDamage:
					m_DataContainer.heroModel.criticalDamage += level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.MainHeroUpgradeCostReduction:
					m_DataContainer.heroModel.costReduction -= level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.SidekickDamageMultiplier:
					break;

				case PerkData.EPerkBuff.SidekickReviveTimeReduction:
					break;

				case PerkData.EPerkBuff.SidekickKnockoutChanceReduction:
					break;

				case PerkData.EPerkBuff.SidekickUpgradeCostReduction:
					m_DataContainer.sidekickModelList.ForEach( x => x.costReduction -= level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel );
					break;

				case PerkData.EPerkBuff.PrestigePointMultiplier:
					m_DataContainer.progressionModel.prestigeBonus += level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.EnemyGoldMultiplier:
					m_CurrencyModel.enemyGoldMultiplier += level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.BossTimeMultiplier:
					// Float fields take the amount cast to float, while the integer fields below
					// take it truncated.
					m_EnemyModel.bossTimerIncrease += level == 1 ? ( float )m_PerkData.m_BaseBonusAmount : ( float )m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.GoldenFleeceChanceIncrease:
					m_EnemyModel.extraGoldenFleeceChance += ( level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel );
					break;

				case PerkData.EPerkBuff.GoldenFleeceGoldMultiplier:
					m_EnemyModel.extraGoldenFleeceMultiplier += ( level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel );
					break;

				case PerkData.EPerkBuff.OnlineGoldMultiplier:
					m_CurrencyModel.onlineGoldMultiplier += level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.BossHealthReduction:
					m_EnemyModel.bossHealthReduction -= level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.TenTimesGoldChanceIncrease:
					m_CurrencyModel.tenTimesGoldChance += level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.BossGoldMultiplier:
					m_CurrencyModel.bossGoldMultiplier += level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;
				
				case PerkData.EPerkBuff.StageCountReduction:
					// The cast drops any fraction, so a per-level amount of 0.5 adds 0.
					m_DataContainer.progressionModel.enemiesPerStageReduction += ( int )( level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel );
					break;

				case PerkData.EPerkBuff.StartingStageIncrease:
					m_DataContainer.progressionModel.startingStageIncrease += ( int )( level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel );
					break;

				case PerkData.EPerkBuff.EnemyHPReduction:
					m_EnemyModel.enemyHealthReduction -= level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.SkillUpgradeCostReduction:
					m_SkillModelList.ForEach( x => x.upgradeCostReduction -= level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel );
					break;

				case PerkData.EPerkBuff.ShredCooldownReduction:
					// The skill list is indexed by position, with 0 used for Shred, 1 for Power
					// Chords and 2 for Reverb in these cases, so it needs at least three entries.
					m_SkillModelList[ 0 ].cooldownReduction -= level == 1 ? ( float )m_PerkData.m_BaseBonusAmount : ( float )m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.ReverbCooldownReduction:
					m_SkillModelList[ 2 ].cooldownReduction -= level == 1 ? ( float )m_PerkData.m_BaseBonusAmount : ( float )m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.PowerChordsDurationIncrease:
					m_SkillModelList[ 1 ].durationIncrease += level == 1 ? ( float )m_PerkData.m_BaseBonusAmount : ( float )m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.ReverbDurationIncrease:
					m_SkillModelList[ 2 ].durationIncrease += level == 1 ? ( float )m_PerkData.m_BaseBonusAmount : ( float )m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.PowerChordsCooldownReduction:
					m_SkillModelList[ 1 ].cooldownReduction -= level == 1 ? ( float )m_PerkData.m_BaseBonusAmount : ( float )m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.ExtraGold:
					m_CurrencyModel.goldMultiplier += level == 1 ? m_PerkData.m_BaseBonusAmount : m_PerkData.m_BonusAmountPerLevel;
					break;

				case PerkData.EPerkBuff.IncreaseRareConsumableChance:
					m_DropRateModel.extraUltraRareChance += level == 1 ? ( float )m_PerkData.m_BaseBonusAmount : ( float )m_PerkData.m_BonusAmountPerLevel;
					break;

				default:
					// An unlisted buff reports false, but the level has already been raised and
					// saved.
					success = false;
					break;
			}

			return success;
		}

		/// <summary>
		/// Applies the perk's whole stored bonus at once, added onto whatever the shared models
		/// already hold. For an unowned perk totalBonusAmount is 0, so only the resets take effect.
		/// </summary>
		public void Init()
		{
			m_DataContainer.heroModel.ResetPerkDamageMultiplier();
			m_DataContainer.sidekickModelList.ForEach( x => x.ResetPerkDamageMultiplier() );
			// Owned perks send their unlock notice again so views show them as unlocked.
			if( level >= 1 )
			{
				m_UpdateEvents.AddEvent( () => { onPerkUnlocked( m_PerkData.stagePartNumber ); } );
			}
			// Mirrors the cases in LevelUp, using the total in place of a single level's share.
			// There is no default case, so unlisted buffs are skipped silently.
			switch( m_PerkData.m_Buff )
			{

				case PerkData.EPerkBuff.TapDamageMultiplier:
					break;

				case PerkData.EPerkBuff.ExtraCritChance:
					m_DataContainer.heroModel.criticalChance += totalBonusAmount;
					break;

				case PerkData.EPerkBuff.ExtraCritDamage:
					m_DataContainer.heroModel.criticalDamage += totalBonusAmount;
					break;

				case PerkData.EPerkBuff.MainHeroUpgradeCostReduction:
					m_DataContainer.heroModel.costReduction -= totalBonusAmount;
					break;

				case PerkData.EPerkBuff.SidekickDamageMultiplier:
					break;

				case PerkData.EPerkBuff.SidekickReviveTimeReduction:
					break;

				case PerkData.EPerkBuff.SidekickKnockoutChanceReduction:
					break;

				case PerkData.EPerkBuff.SidekickUpgradeCostReduction:
					m_DataContainer.sidekickModelList.ForEach( x => x.costReduction -= totalBonusAmount );
					break;

				case PerkData.EPerkBuff.PrestigePointMultiplier:
					m_DataContainer.progressionModel.prestigeBonus += totalBonusAmount;
					break;

				case PerkData.EPerkBuff.EnemyGoldMultiplier:
					m_DataContainer.currencyModel.enemyGoldMultiplier += totalBonusAmount;
					break;

				case PerkData.EPerkBuff.BossTimeMultiplier:
					m_EnemyModel.bossTimerIncrease += ( float )totalBonusAmount;
					break;

				case PerkData.EPerkBuff.GoldenFleeceChanceIncrease:
					m_DataContainer.enemyModel.extraGoldenFleeceChance += totalBonusAmount;
					break;

				case PerkData.EPerkBuff.GoldenFleeceGoldMultiplier:
					m_EnemyModel.extraGoldenFleeceMultiplier += totalBonusAmount;
					break;

				case PerkData.EPerkBuff.OnlineGoldMultiplier:
					m_DataContainer.currencyModel.onlineGoldMultiplier += totalBonusAmount;
					break;

				case PerkData.EPerkBuff.BossHealthReduction:
					m_EnemyModel.bossHealthReduction -= totalBonusAmount;
					break;

				case PerkData.EPerkBuff.TenTimesGoldChanceIncrease:
					m_DataContainer.currencyModel.tenTimesGoldChance += totalBonusAmount;
					break;

				case PerkData.EPerkBuff.BossGoldMultiplier:
					m_DataContainer.currencyModel.bossGoldMultiplier += totalBonusAmount;
					break;

				case PerkData.EPerkBuff.StageCountReduction:
					// The total is truncated to an int after summing.
					m_DataContainer.progressionModel.enemiesPerStageReduction += (int)totalBonusAmount;
					break;

				case PerkData.EPerkBuff.StartingStageIncrease:
					m_DataContainer.progressionModel.startingStageIncrease += (int)totalBonusAmount;
					break;

				case PerkData.EPerkBuff.EnemyHPReduction:
					m_EnemyModel.enemyHealthReduction -= totalBonusAmount;
					break;

				case PerkData.EPerkBuff.SkillUpgradeCostReduction:
					m_SkillModelList.ForEach( x => x.upgradeCostReduction -= totalBonusAmount );
					break;

				case PerkData.EPerkBuff.ShredCooldownReduction:
					// Uses the same skill positions as LevelUp: 0, 1 and 2.
					m_SkillModelList[ 0 ].cooldownReduction -= ( float )totalBonusAmount;
					break;

				case PerkData.EPerkBuff.ReverbCooldownReduction:
					m_SkillModelList[ 2 ].cooldownReduction -= ( float )totalBonusAmount;
					break;

				case PerkData.EPerkBuff.PowerChordsDurationIncrease:
					m_SkillModelList[ 1 ].durationIncrease += ( float )totalBonusAmount;
					break;

				case PerkData.EPerkBuff.ReverbDurationIncrease:
					m_SkillModelList[ 2 ].durationIncrease += ( float )totalBonusAmount;
					break;

				case PerkData.EPerkBuff.PowerChordsCooldownReduction:
					m_SkillModelList[ 1 ].cooldownReduction -= ( float )totalBonusAmount;
					break;

				case PerkData.EPerkBuff.ExtraGold:
					m_CurrencyModel.goldMultiplier += totalBonusAmount;
					break;

				case PerkData.EPerkBuff.IncreaseRareConsumableChance:
					m_DropRateModel.extraUltraRareChance += ( float )totalBonusAmount;
					break;
			}
		}
	}
}
