/*
 * Holds one sidekick's state. Level, costume, visibility and burnout are read and written through
 * its PersistentData store, and fixed stats come from the sidekickDataList entry at its id. Damage
 * is derived from level, the damage and perk multipliers, and burnout, which zeroes it.
 * UpdateModel prices the next purchase into public fields that LevelUp then spends, so it must run
 * before LevelUp. Changes that affect damage call CheckMaxDamage to refresh tracked maxima. View
 * callbacks are either invoked at once or queued on ViewUpdateEvents.
 */
using Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Extensions;
using BelroLix.Domain;
using Scripts;
using UI.Models;
using UnityEngine.UI;


namespace UI.Models
{
	public class SidekickModel
	{
		private const string k_BurnoutEndTimeKey = "burnout_end_time_key";
		private const string k_IsBurnedOutKey = "is_burned_out_key";

		private PersistentData m_PersistentData;
		private ViewUpdateEvents m_UpdateEvents;

		public delegate void OnAttackSpeedChangedCB(double speed);
		public OnAttackSpeedChangedCB onAttackSpeedChangedCB;

		
		public delegate void OnHeroCB(int id);
		public OnHeroCB onSidekickPurchasedCB;
		public OnHeroCB onSidekickReturnedCB;
		public OnHeroCB onSidekickLeveledUp;
		public OnHeroCB onSidekickUnlockedSkill;
		public OnHeroCB onRevive;

		public delegate void OnSidekickBurnoutCB(int id, bool showFX);
		public OnSidekickBurnoutCB onBurnoutStart;

		public Action onCheckBurnoutFX;

		private int m_ID;
		public int id { get { return m_ID; } }

		DataContainer m_DataContainer;
		private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
		private SidekickMenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }
		private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
		private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }
		private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
		private List<PerkModel> m_PerkModelList {get { return m_DataContainer.perkModelList; } }

		public SidekickData sidekickData { get { return m_DataContainer.sidekickDataList[m_ID];  } }
		public string heroName { get { return sidekickData.heroName; } }
		public string instrumentName { get { return sidekickData.instrumentName; } }
		public  double baseCost { get{ return sidekickData.baseCost; } }
		public  double startingDPS {get{ return sidekickData.startingDPS; } }
		public  Sprite boughtGraphic {get{ return sidekickData.boughtGraphic; } }
		public  Sprite unboughtGraphic {get{ return sidekickData.unboughtGraphic; } }
		public GameObject heroModel { get { return sidekickData.heroModel; } }
		private TournamentData m_TournamentData { get { return m_DataContainer.tournamentData; } }
		private TournamentModel m_TournamentModel { get { return m_DataContainer.tournamentModel; } }
		private BuffPopupModel m_BuffPopupModel { get { return m_DataContainer.buffPopupModel; } }

		private List<SidekickSkillModel> m_SkillList = new List<SidekickSkillModel>();
		public List<SidekickSkillModel> skillList {get { return m_SkillList; } }

		private double m_AttackSpeedModifier = 1.0f;
		/// <summary>
		/// A burned-out sidekick reports double.MaxValue. Otherwise this is baseAttackSpeed divided
		/// by the modifier, so raising the modifier lowers the value; for example, base 2.0 with
		/// modifier 1.25 gives 1.6.
		/// </summary>
		public double attackSpeed 
		{
			get{ return isBurnedOut ? double.MaxValue : sidekickData.baseAttackSpeed / attackSpeedModifier; }
		}
	
		public double attackSpeedModifier
		{
			get{ return m_AttackSpeedModifier; }
			set
			{ 
				m_AttackSpeedModifier = value;
				if(onAttackSpeedChangedCB != null)
				{
					// The queued lambda reads attackSpeed when the event runs, so it reports the
					// value current at that time, not at assignment.
					m_UpdateEvents.AddEvent(() =>
					{
						onAttackSpeedChangedCB.Invoke(attackSpeed);
					});
				}
				CheckMaxDamage();
			}
		}

		private double m_DamageMultiplier = 1.0f;
		public double damageMultiplier
		{
			get{ return m_DamageMultiplier; }
			set
			{ 
				m_DamageMultiplier = value;
				CheckMaxDamage();
			}
		}

		/// <summary>
		/// The perk multiplier is cached. ResetPerkDamageMultiplier only marks it dirty, and the
		/// next read of perkDamageMultiplier recomputes it.
		/// </summary>
		private bool m_PerkDamageDirty = true;
		private double m_PerkDamageMultiplier = 1.0f;
		public void ResetPerkDamageMultiplier()
		{
			m_PerkDamageDirty = true;
		}
		public double perkDamageMultiplier
		{
			get
			{
				return m_PerkDamageDirty ? UpdatePerkDamageMultiplier() : m_PerkDamageMultiplier;
			}
		}

		/// <summary>
		/// Multiplies in the totalExtraDamage of every perk with level above zero, and also its
		/// totalBonusAmount when its buff is SidekickDamageMultiplier. For example, two owned perks
		/// with extra damage 1.1 and 1.2 and no sidekick buff give 1.32. Unowned perks are skipped,
		/// and an empty list leaves 1.
		/// </summary>
		private double UpdatePerkDamageMultiplier()
		{
			m_PerkDamageMultiplier = 1.0f;
			for(int i = 0; i < m_PerkModelList.Count; ++i)
			{
				if(m_PerkModelList[i].level > 0)
				{
					m_PerkDamageMultiplier *= m_PerkModelList[i].totalExtraDamage;
					m_PerkDamageMultiplier *= m_PerkModelList[i].perkData.m_Buff == PerkData.EPerkBuff.SidekickDamageMultiplier ? m_PerkModelList[i].totalBonusAmount : 1.0f;
				}
			}
			// The flag is cleared before CheckMaxDamage, so any read of perkDamageMultiplier
			// during that call returns the cached value instead of recomputing again.
			m_PerkDamageDirty = false;
			CheckMaxDamage();
			return m_PerkDamageMultiplier;
		}

		public DateTime burnoutEndTime
		{
			get { return m_PersistentData.GetValue(k_BurnoutEndTimeKey, DateTime.MinValue); }
			set { m_PersistentData.SetValue( k_BurnoutEndTimeKey, value ); }
		}

		public bool isBurnedOut
		{
			get { return m_PersistentData.GetValue(k_IsBurnedOutKey, false); }
			set { m_PersistentData.SetValue(k_IsBurnedOutKey, value); }
		}

		/// <summary>
		/// Zero whenever no tournament is active, whatever the stored end time. Otherwise it is the
		/// time until burnoutEndTime, clamped so a past end time gives zero rather than a negative
		/// span.
		/// </summary>
		public TimeSpan burnoutTimeRemaining
		{
			get
			{
				if(!m_TournamentModel.tournamentActive)
				{
					return TimeSpan.FromSeconds(.0f);
				}

				TimeSpan remaining = burnoutEndTime.Subtract(DateTime.UtcNow);
				return remaining.TotalSeconds >= 0 ? remaining : TimeSpan.FromSeconds(.0f);
			}
		}

		public void StartBurnout(float durationInSeconds)
		{
			StartBurnout(TimeSpan.FromSeconds(durationInSeconds));
		}

		/// <summary>
		/// The flag and end time are stored before the queued attack-speed callback and
		/// CheckMaxDamage read them, so both see burned-out values (MaxValue speed, zero DPS).
		/// flashNeeded is left for SendFlash, and the popup's localized text is formatted with the
		/// hero name.
		/// </summary>
		public void StartBurnout(TimeSpan burnoutDuration)
		{
			isBurnedOut = true;

			burnoutEndTime = DateTime.UtcNow + burnoutDuration;

			if(onAttackSpeedChangedCB != null)
			{
				m_UpdateEvents.AddEvent(() =>
					{
						onAttackSpeedChangedCB.Invoke(attackSpeed);
					});
			}

			CheckMaxDamage();

			flashNeeded = true;

			if(onCheckBurnoutFX != null) 
			{ 
				m_UpdateEvents.AddEvent(() =>
					{
						onCheckBurnoutFX.Invoke();
					});
			}

			m_BuffPopupModel.ShowPopup(string.Format(HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(m_TournamentData.burnoutPopupLocString), sidekickData.heroName), m_TournamentData.burnoutTitleLocString);
		}

		/// <summary>
		/// Undoes StartBurnout: clears the flag and resets the end time to DateTime.MinValue. It
		/// then queues the attack-speed and revive callbacks, which read the restored values.
		/// </summary>
		public void Revive()
		{
			isBurnedOut = false;
			burnoutEndTime = DateTime.MinValue;

			if(onAttackSpeedChangedCB != null)
			{
				m_UpdateEvents.AddEvent(() =>
				{
					onAttackSpeedChangedCB.Invoke(attackSpeed);
				});
			}

			CheckMaxDamage();

			if(onRevive != null)
			{
				m_UpdateEvents.AddEvent(() =>
				{
					onRevive.Invoke(m_ID);
				});
			}
		}

        /// <summary>
        /// Keeps the MaxBandmateDPS stat at the largest total sidekick DPS seen so far, then lets
        /// the hero model run its own check. Called after changes to level, multipliers or burnout.
        /// </summary>
        public void CheckMaxDamage()
        {
            m_StatTrackingModel[StatTrackingData.EStatType.MaxBandmateDPS] = Math.Max(m_SidekickMenuModel.totalSidekickDps, m_StatTrackingModel[StatTrackingData.EStatType.MaxBandmateDPS]);
            m_HeroModel.CheckMaxDamage();
        }

		private string m_KeyLevel = "level";
		public int level
		{
			get{ return m_PersistentData.GetValue(m_KeyLevel, 0); }
			set
			{ 
				m_PersistentData.SetValue(m_KeyLevel, value);
				CheckMaxDamage();
			}
		}

		public double baseDPS
		{
			// FormulaData turns startingDPS and level into base DPS; the result is zero while
			// burned out.
			get{ return !isBurnedOut ? m_DataContainer.formulaData.CalculateSidekickDPS(startingDPS, level) : .0f; }
		}
		
		public double totalDps
		{
			// For example, base 100 with damageMultiplier 1.5 and perk multiplier 1.2 gives 180.
			get{ return !isBurnedOut ? baseDPS * damageMultiplier * perkDamageMultiplier : .0f; }
		}

		public double strikeDamage
		{
			// Damage of one strike is totalDps times baseAttackSpeed, for example 180 times 0.5
			// gives 90. It uses the base value, not the modified attackSpeed.
			get{ return !isBurnedOut ? totalDps * sidekickData.baseAttackSpeed : .0f; }
		}

		private string m_KeyIsHidden = "is_hidden";
		public bool isVisible
		{
			get{ return m_PersistentData.GetValue(m_KeyIsHidden, false); }
			set{ m_PersistentData.SetValue(m_KeyIsHidden, value); }
		}

		public bool canAfford 
		{
			// While burned out the purchase is a revive, paid in hard currency against reviveCost.
			// Otherwise soft currency is compared with nextLevelCost as last set by Init or
			// UpdateModel.
			get{ return !isBurnedOut ? m_CurrencyModel.softCurrency >= nextLevelCost : m_CurrencyModel.hardCurrency >= reviveCost; }
		}

		public bool isPurchased
		{
			get{ return level > 0; }
		}

		/// <summary>
		/// Set by Init and UpdateModel and spent by LevelUp; it holds the total cost of the pending
		/// nextLevelIncrement levels.
		/// </summary>
		public double nextLevelCost;

		private string m_KeyCostumeId = "costume_id";
		public int costumeId
		{
			get{ return m_PersistentData.GetValue(m_KeyCostumeId, 0); }
			set{ m_PersistentData.SetValue(m_KeyCostumeId, value); }
		}

		/// <summary>
		/// Outputs of UpdateModel: nextLevelIncrement is how many levels LevelUp will add, and
		/// damageAdded is the resulting DPS gain. costReduction scales each level's cost.
		/// </summary>
		public int nextLevelIncrement;
		public double damageAdded;
		public double dpsPercentage;
		public double costReduction = 1.0f;

		public int reviveCost
		{
			get
			{ 
				// Scales the full revive cost by the share of burnout left and rounds up. For
				// example, 45 of 60 seconds left with a full cost of 5 gives 3.75, charged as 4.
				// The result is zero once burnout has run out or no tournament is active.
				float cost_percentage = (float)(burnoutTimeRemaining.TotalSeconds / m_TournamentData.burnoutDurationInSeconds);
				return Mathf.CeilToInt((m_TournamentData.burnoutReviveCost * cost_percentage));	
			} 
		}

		/// <summary>
		/// Set by StartBurnout and cleared by SendFlash, which invokes onBurnoutStart directly with
		/// showFX true. The burnouts restored in Init pass false instead.
		/// </summary>
		public bool flashNeeded { get; private set; }

		public void SendFlash()
		{
			if(onBurnoutStart != null)
			{
				onBurnoutStart.Invoke(m_ID, true);
			}

			flashNeeded = false;
		}

		/// <summary>
		/// Builds one skill model per skillDataList entry. Each skill gets the persistent store
		/// keyed by hero_skill_model_ plus its index, so saved unlock state follows list position.
		/// </summary>
		public SidekickModel(int id, PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents) 
		{
            m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;
			m_DataContainer = dCont;
			m_ID = id;

			m_SkillList = new List<SidekickSkillModel>();
			for(int i = 0; i < sidekickData.skillDataList.Count; ++i)
			{
				string storeKey = "hero_skill_model_" + i.ToString();
				var skillData = sidekickData.skillDataList[i];
				var skillModel = new SidekickSkillModel(skillData.skillData, m_DataContainer, m_ID, sidekickData.skillDataList[i].unlockLevel, persistentData.GetPeristentDataValue(storeKey) );

				m_SkillList.Add(skillModel);
			}
		}

		/// <summary>
		/// Resets the runtime multipliers through their setters, so CheckMaxDamage runs and any
		/// listener gets a queued attack-speed update. A never-bought sidekick gets costume 0, is
		/// visible only if its id is 0, and is priced at baseCost. Views then learn of a stored
		/// burnout through the queue, or of an owned sidekick through onSidekickPurchasedCB at
		/// once.
		/// </summary>
		public void Init()
		{
			attackSpeedModifier = 1.0f;
			damageMultiplier = 1.0f;
			costReduction = 1.0f;
			if (level == 0) 
			{
				costumeId = 0;
				isVisible = (m_ID == 0);
				nextLevelCost = baseCost;

			if( isBurnedOut && onBurnoutStart != null) 
                {
					m_UpdateEvents.AddEvent(() =>
					{ 
						onBurnoutStart.Invoke(m_ID, false); 
					});
                }
			}
			else if(isBurnedOut)
			{
				if(onBurnoutStart != null)
				{
					m_UpdateEvents.AddEvent(() =>
					{ 
						onBurnoutStart.Invoke(m_ID, false); 
					});
				}
			}
			else if(onSidekickPurchasedCB != null)
			{
				onSidekickPurchasedCB.Invoke(m_ID);
			}
		}

		/// <summary>
		/// Must run after Init of every sidekick. Init sets damageMultiplier back to 1, and
		/// allDamage skills raise every sidekick's multiplier, so a later Init would wipe buffs
		/// re-applied here.
		/// </summary>
		public void InitSkills()
		{
			m_SkillList.ForEach(x => x.Init());
		}

		public void Rewind()
		{
			// Returns the sidekick to unbought: level 0 and every skill marked locked, then the
			// returned callback fires.
			level = 0;
			m_SkillList.ForEach(x => x.Rewind());

			if(onSidekickReturnedCB != null)
			{
				onSidekickReturnedCB.Invoke(m_ID);
			}
		}

		/// <summary>
		/// Hidden sidekicks are skipped and keep their old values. At level 0 the offer is one
		/// level at baseCost. Otherwise levels from the current one upward are priced with
		/// FormulaData times costReduction. The count is either fixed by the menu denomination or,
		/// in max mode, as many as soft currency covers.
		/// </summary>
		public void UpdateModel()
		{
			double new_cost = 0;
			int new_increment = 0;

            if(!isVisible) 
				return;

			if(level == 0)
			{
				nextLevelCost = baseCost;
				damageAdded = m_FormulaData.CalculateSidekickDPS(startingDPS, 1) * damageMultiplier;
				nextLevelIncrement = 1;
				return;
			}

			int denominationAmount = (int)m_SidekickMenuModel.denomination;
			if(m_SidekickMenuModel.denomination == MenuModel.EDenomination.max)
			{
				double softAmount = m_CurrencyModel.softCurrency; 

				// Max mode adds level costs while the running total stays at or under soft
				// currency. For example, 100 gold and costs 30, 40, 50 take 30, then 70, stop at
				// 120, and offer 2 levels for 70. If not even one fits, one level is still offered
				// at its full price, which canAfford then rejects.
				while(true)
				{		
					double calculated_cost = m_FormulaData.CalculateSidekickCost(baseCost, level + new_increment) * costReduction;
					if((calculated_cost + new_cost) > softAmount)
					{
                        if(new_increment == 0)
                        { 
                            new_increment = 1;
                            new_cost = calculated_cost;
                        }
						break;
					}

					new_cost += calculated_cost;
					new_increment += 1;
				}
			}
			else
			{
				for(; new_increment < denominationAmount; ++new_increment)
				{
					new_cost += m_FormulaData.CalculateSidekickCost(baseCost, level + new_increment) * costReduction;
				}
			}

			nextLevelCost = new_cost;
			// The gain is the DPS at the new level with current multipliers minus the current
			// totalDps; for example, 300 at the new level against 180 now gives 120.
			damageAdded = (damageMultiplier * perkDamageMultiplier) * m_FormulaData.CalculateSidekickDPS(startingDPS, (level + new_increment)) - totalDps;
			nextLevelIncrement = new_increment;
		}

		/// <summary>
		/// Returns the fraction of the way from the last unlocked skill level to the next. For
		/// example, skills at 10 and 25 with level 15 give 5/15, about 0.33. Before any skill the
		/// lower bound is 0, and with no skill left both bounds match and the result is 0. Skills
		/// are searched in list order, so this assumes they are sorted by unlockLevel.
		/// </summary>
		public float GetNextSkillProgress()
		{
			SidekickSkillModel highest_unlocked_skill = skillList.LastOrDefault(x => x.unlockLevel <= level);
			SidekickSkillModel nextSkillModel = skillList.FirstOrDefault(x => x.unlockLevel > level);

			int lower_level = highest_unlocked_skill == null ? 0 : highest_unlocked_skill.unlockLevel;
			int upper_level = nextSkillModel == null ? lower_level : nextSkillModel.unlockLevel;

			float skill_unlock_difference = upper_level - lower_level;
			float level_difference = level - lower_level;

			return (skill_unlock_difference == 0) ? 0 : level_difference / skill_unlock_difference;
		}

		/// <summary>
		/// Adds levels at no cost and without first-purchase handling, but otherwise mirrors
		/// LevelUp. It updates stats, unlocks skills and fires callbacks, then runs the hero's and
		/// its own UpdateModel to reprice.
		/// </summary>
		public void AddBonusLevels(int numBonusLevels)
		{
			level += numBonusLevels;
			m_StatTrackingModel[Data.StatTrackingData.EStatType.BandmateLevels] += numBonusLevels;
			m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestBandmateLevel] = Mathf.Max((int)m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestBandmateLevel], level);

			// See if we should unlock a skill
			var newSkillUnlocks = (from x in skillList
								   where (!x.isUnlocked && x.unlockLevel <= level)
								   select x).ToList();

			// The list is built before any isUnlocked is set, since each true assignment applies a
			// buff and shows a popup. Filtering out unlocked skills keeps a buff from being
			// applied twice, and several skills can unlock in one call.
			for (int i = 0; i < newSkillUnlocks.Count; i++)
			{
				newSkillUnlocks[i].isUnlocked = true;
				if (onSidekickUnlockedSkill != null)
				{
					onSidekickUnlockedSkill.Invoke(m_ID);
				}
			}

			if (onSidekickLeveledUp != null)
			{
				onSidekickLeveledUp.Invoke(m_ID);
			}

			m_DataContainer.heroModel.UpdateModel();
			UpdateModel();
		}

		/// <summary>
		/// Spends the nextLevelIncrement and nextLevelCost left by the last UpdateModel, so
		/// UpdateModel must run first; affordability is not checked here. The first purchase also
		/// fires onSidekickPurchasedCB, counts a recruit and reports telemetry.
		/// </summary>
		public void LevelUp()
		{
			if(level == 0) 
			{ 
				if(onSidekickPurchasedCB != null)
				{
					onSidekickPurchasedCB.Invoke(m_ID); 
				}

				m_StatTrackingModel[Data.StatTrackingData.EStatType.BandmatesRecuited]++;

				// Names are stored wrapped in dashes in one string, so a name that is part of
				// another name does not match, and each hero reports ContentUnlocked only once.
				if(!m_DataContainer.telemetryModel.charactersPreviouslyUnlocked.Contains( "-" + heroName + "-") ) 
				{
					m_DataContainer.telemetryModel.charactersPreviouslyUnlocked += "-" + heroName + "-";
					m_DataContainer.telemetryModel.ContentUnlocked(  "sidekick", heroName  );
				}
				 
			} 

			level += nextLevelIncrement; 
			m_StatTrackingModel[Data.StatTrackingData.EStatType.BandmateLevels ]+= nextLevelIncrement;
			m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestBandmateLevel] = Mathf.Max((int)m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestBandmateLevel], level);

			// See if we should unlock a skill
			var newSkillUnlocks = (from x in skillList where ( ! x.isUnlocked  && x.unlockLevel <= level ) select x ).ToList(); 

			for (int i = 0; i < newSkillUnlocks.Count; i++) 
			{
				newSkillUnlocks[i].isUnlocked = true;
				if (onSidekickUnlockedSkill != null)
				{
					onSidekickUnlockedSkill.Invoke(m_ID);
				}
			}

			// Paid after the level rises and skills unlock; the trailing UpdateModel then reprices
			// for the new level.
			m_CurrencyModel.SubtractSoftCurrency(nextLevelCost);

			if(onSidekickLeveledUp != null) 
			{ 
				onSidekickLeveledUp.Invoke(m_ID); 
			}

			m_DataContainer.heroModel.UpdateModel();
			UpdateModel();
		}
	}
}
