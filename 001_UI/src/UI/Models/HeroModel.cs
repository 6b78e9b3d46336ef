using System;
using System.Collections.Generic;
using BelroLix.Domain;
using Data;
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// The main hero: his level, bought with gold at FormulaData's hero cost, sets his tap damage;
	/// multipliers from skills, perks, outfits and consumables raise it, and crits multiply it. The
	/// level and the chosen outfit pieces are saved.
	/// </summary>
	public class HeroModel
	{
		private const string k_LevelKey = "level";
		private const string k_BodyVariationKey = "body_variation_id";
		private const string k_GuitarVariationKey = "guitar_variation_id";
		private const string k_BandanaVariationKey = "bandana_variation_id";

		public delegate void OnLevelChangedEvent();
		public delegate void OnUnlockedSkill();
		public delegate void OnVariationChange(int variation);
		public OnLevelChangedEvent onLevelChangedEvent;
		/// <summary>
		/// The hero reached a skill's unlock level.
		/// </summary>
		public OnUnlockedSkill onUnlockedSkill;
		public OnVariationChange onBodyVariationChange;
		public OnVariationChange onGuitarVariationChange;
		public OnVariationChange onBandanaVariationChange;

		// Multipliers that skills, perks, outfits and consumables add to; Init resets them before
		// those apply theirs.
		public double criticalChance;
		/// <summary>
		/// A crit deals the tap damage times this, e.g. 2 for double damage.
		/// </summary>
		public double criticalDamage;
		public double damageMultiplier = 1d;
		public double distortionMultiplier = 1d;
		/// <summary>
		/// Share of the sidekicks' total DPS added to every tap.
		/// </summary>
		public double damageFromSidekicks;
		/// <summary>
		/// Multiplier on every level cost; cost reduction perks subtract from it.
		/// </summary>
		public double costReduction = 1d;

		/// <summary>
		/// Cost of the next purchase at the hero menu's amount, the levels it adds (the quick buy
		/// shows them) and the tap damage it adds; UpdateModel computes them.
		/// </summary>
		public double nextLevelCost;
		public int nextLevel;
		public double tapDmgAdded;

		private PersistentData m_PersistentData;
		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;

		private bool m_PerkDamageDirty = true;
		private double m_PerkDamageMultiplier = 1d;

		public HeroModel(PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents)
		{
			m_PersistentData = persistentData;
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
		}

		private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
		private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
		private MainHeroMenuModel m_MenuModel { get { return m_DataContainer.mainHeroMenuModel; } }
		private SidekickMenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }
		private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }
		private List<SkillModel> m_SkillModelList { get { return m_DataContainer.skillModelList; } }
		private List<PerkModel> m_PerkModelList { get { return m_DataContainer.perkModelList; } }

		/// <summary>
		/// The hero is owned from the start, so a fresh save is level 1.
		/// </summary>
		public int level
		{
			get { return m_PersistentData.GetValue(k_LevelKey, 1); }
			private set
			{
				m_PersistentData.SetValue(k_LevelKey, value);
				CheckMaxDamage();
			}
		}

		public double tapDamage
		{
			get { return CalculateTapDamage(level); }
		}

		public bool canAfford
		{
			get { return m_CurrencyModel.softCurrency >= nextLevelCost; }
		}

		public int currentBodyVariationID
		{
			get { return m_PersistentData.GetValue(k_BodyVariationKey, 0); }
			set
			{
				m_PersistentData.SetValue(k_BodyVariationKey, value);
				SendVariationChange(onBodyVariationChange, value);
			}
		}

		public int currentGuitarVariationID
		{
			get { return m_PersistentData.GetValue(k_GuitarVariationKey, 0); }
			set
			{
				m_PersistentData.SetValue(k_GuitarVariationKey, value);
				SendVariationChange(onGuitarVariationChange, value);
			}
		}

		public int currentBandanaVariationID
		{
			get { return m_PersistentData.GetValue(k_BandanaVariationKey, 0); }
			set
			{
				m_PersistentData.SetValue(k_BandanaVariationKey, value);
				SendVariationChange(onBandanaVariationChange, value);
			}
		}

		private void SendVariationChange(OnVariationChange handler, int variation)
		{
			if (handler != null)
			{
				m_UpdateEvents.AddEvent(() => { handler(variation); });
			}
		}

		public void ResetPerkDamageMultiplier()
		{
			m_PerkDamageDirty = true;
		}

		/// <summary>
		/// Rebuilt on the first read after ResetPerkDamageMultiplier: every owned perk multiplies
		/// in its extra damage, and tap damage perks also their bonus.
		/// </summary>
		public double perkDamageMultiplier
		{
			get
			{
				if (m_PerkDamageDirty)
				{
					m_PerkDamageMultiplier = 1d;
					for (int i = 0; i < m_PerkModelList.Count; ++i)
					{
						if (m_PerkModelList[i].level > 0)
						{
							m_PerkDamageMultiplier *= m_PerkModelList[i].totalExtraDamage;
							m_PerkDamageMultiplier *= m_PerkModelList[i].perkData.m_Buff == PerkData.EPerkBuff.TapDamageMultiplier ? m_PerkModelList[i].totalBonusAmount : 1d;
						}
					}
					m_PerkDamageDirty = false;
				}
				return m_PerkDamageMultiplier;
			}
		}

		private double CalculateTapDamage(int atLevel)
		{
			return m_FormulaData.CalculateHeroTapDamage(atLevel) * damageMultiplier * distortionMultiplier * perkDamageMultiplier
				+ damageFromSidekicks * m_SidekickMenuModel.totalSidekickDps;
		}

		private double CalculateLevelCost(int fromLevel)
		{
			return m_FormulaData.CalculateHeroCost(fromLevel) * costReduction;
		}

		public void Init()
		{
			criticalChance = m_FormulaData.m_BaseCriticalChance;
			criticalDamage = m_FormulaData.m_BaseCriticalDamage;
			damageMultiplier = 1d;
			distortionMultiplier = 1d;
			damageFromSidekicks = 0d;
			costReduction = 1d;
			m_PerkDamageDirty = true;
			UpdateModel();

			// Shows the saved outfit.
			SendVariationChange(onBodyVariationChange, currentBodyVariationID);
			SendVariationChange(onGuitarVariationChange, currentGuitarVariationID);
			SendVariationChange(onBandanaVariationChange, currentBandanaVariationID);
		}

		/// <summary>
		/// Prices the next purchase like the sidekicks: the sum of the next 1, 10 or 100 levels, or
		/// for max as many levels as the gold covers (at least one, so a price shows).
		/// </summary>
		public void UpdateModel()
		{
			double cost = 0d;
			int increment = 0;

			if (m_MenuModel.denomination == MenuModel.EDenomination.max)
			{
				double softAmount = m_CurrencyModel.softCurrency;
				while (true)
				{
					double levelCost = CalculateLevelCost(level + increment);
					if (cost + levelCost > softAmount)
					{
						if (increment == 0)
						{
							increment = 1;
							cost = levelCost;
						}
						break;
					}
					cost += levelCost;
					++increment;
				}
			}
			else
			{
				int denominationAmount = (int)m_MenuModel.denomination;
				for (; increment < denominationAmount; ++increment)
				{
					cost += CalculateLevelCost(level + increment);
				}
			}

			nextLevelCost = cost;
			nextLevel = increment;
			tapDmgAdded = CalculateTapDamage(level + increment) - tapDamage;
		}

		/// <summary>
		/// Buys the levels UpdateModel last priced; callers check canAfford first.
		/// </summary>
		public void LevelUp()
		{
			int increment = nextLevel;
			double cost = nextLevelCost;

			AddLevels(increment);
			m_CurrencyModel.SubtractSoftCurrency(cost);
		}

		/// <summary>
		/// Free levels, from a consumable.
		/// </summary>
		public void AddBonusLevels(int numBonusLevels)
		{
			AddLevels(numBonusLevels);
		}

		private void AddLevels(int numLevels)
		{
			int previousLevel = level;
			level = previousLevel + numLevels;
			m_StatTrackingModel[StatTrackingData.EStatType.HighestRockulesLevel] = Math.Max(m_StatTrackingModel[StatTrackingData.EStatType.HighestRockulesLevel], level);

			if (onUnlockedSkill != null && m_SkillModelList.Exists(x => x.unlockLevel > previousLevel && x.unlockLevel <= level))
			{
				m_UpdateEvents.AddEvent(() => { onUnlockedSkill(); });
			}

			if (onLevelChangedEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { onLevelChangedEvent(); });
			}

			UpdateModel();
		}

		/// <summary>
		/// Progress from the last skill unlock level reached to the next one, 0 once all are
		/// reached: unlocks at 10 and 30 give 0.5 at level 20.
		/// </summary>
		public float GetSkillProgress()
		{
			int lowerLevel = 0;
			int upperLevel = int.MaxValue;
			for (int i = 0; i < m_SkillModelList.Count; ++i)
			{
				int unlockLevel = m_SkillModelList[i].unlockLevel;
				if (unlockLevel <= level)
				{
					lowerLevel = Math.Max(lowerLevel, unlockLevel);
				}
				else
				{
					upperLevel = Math.Min(upperLevel, unlockLevel);
				}
			}

			if (upperLevel == int.MaxValue)
			{
				return 0f;
			}
			return (float)(level - lowerLevel) / (upperLevel - lowerLevel);
		}

		/// <summary>
		/// One tap: a crit (by criticalChance) multiplies the damage by criticalDamage; an active
		/// gold-on-tap consumable also drops a coin.
		/// </summary>
		public void Tap()
		{
			bool isCrit = UnityEngine.Random.Range(0f, 1f) < criticalChance;
			double damage = isCrit ? tapDamage * criticalDamage : tapDamage;

			m_StatTrackingModel[StatTrackingData.EStatType.TapCount] += 1;
			if (isCrit)
			{
				m_StatTrackingModel[StatTrackingData.EStatType.TotalCriticalStrums] += 1;
			}

			m_DataContainer.enemyModel.TakeDamage(damage, isCrit, true, true);
			m_DataContainer.consumableModelList.ForEach(x => x.SpawnGoldOnTap());
		}

		/// <summary>
		/// Keeps the highest tap damage reached in the stats.
		/// </summary>
		public void CheckMaxDamage()
		{
			m_StatTrackingModel[StatTrackingData.EStatType.MaxTapDamage] = Math.Max(m_StatTrackingModel[StatTrackingData.EStatType.MaxTapDamage], tapDamage);
		}

		public void Rewind()
		{
			level = 1;
			UpdateModel();
		}
	}
}
