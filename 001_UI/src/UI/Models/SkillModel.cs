/*
 * Holds one skill's runtime state: level, cooldown start and activation start are kept in
 * persistent data, and cost, bonus and both timers are derived from them and the skill's data
 * entry on each read. Activate stamps the activation and, optionally, the cooldown, then applies
 * the effect to the hero, the sidekicks or the enemy. PerFrameUpdate is hooked to the container's
 * model update; it reports both timers and calls EndEffect once a lasting effect runs out. Init
 * must run after a load so that a skill still active in the save gets its effect back. UI
 * callbacks are queued on ViewUpdateEvents rather than invoked inline.
 */
using UnityEngine;
using System;
using Scripts;
using Data;

namespace UI.Models
{
    public class SkillModel
    {        
		/// <summary>
		/// Multipliers applied on read: cooldownReduction scales cooldownDuration, durationIncrease
		/// scales skillDuration, and upgradeCostReduction scales baseCost and so every cost derived
		/// from it.
		/// </summary>
		public float cooldownReduction = 1.0f;
		public float durationIncrease = 1.0f;
		public double upgradeCostReduction = 1.0;

        private int m_ID;
		private BelroLix.Domain.PersistentData m_PersistentData;
		private ViewUpdateEvents m_UpdateEvents;
		private DataContainer m_DataContainer;

        public delegate void OnSkillCB(int index);
        public OnSkillCB    onUnlockedCB;
		public OnSkillCB    onLevelUpCB;
		public OnSkillCB	onCooldownStart;
		public delegate void OnSkillStart(int index, bool startTimer);
		public OnSkillStart onSkillStart;
		public delegate void OnSkillComplete(int index);
		public OnSkillComplete onSkillComplete;

		public delegate void UpdateCooldownTimerDelegate(int index, float time, float maxTime);
		public UpdateCooldownTimerDelegate updateCooldownTimer;
		public delegate void UpdateDurationTimerDelegate(int index, float time);
		public UpdateDurationTimerDelegate updateDurationTimer;

		/// <summary>
		/// Bonus actually added by the last ApplyEffect. EndEffect subtracts this stored value
		/// rather than recomputing it, so a level change during the effect still removes exactly
		/// what was added.
		/// </summary>
		private double lastUsedBonus = 0;
		/// <summary>
		/// Set only by the lasting effects (critical taps, sidekick speed). PerFrameUpdate reads it
		/// to end such an effect exactly once, when its duration runs out.
		/// </summary>
		private bool needsUndoing = false;

		string m_KeyLevel = "level";
		string m_KeyActivatedTime = "activated_time";
		string startOfActivationKey = "start_of_activation_key";

        /// <summary>
        /// Subscribes PerFrameUpdate to the container's model update, so timers and effect expiry
        /// are driven by that event.
        /// </summary>
        public SkillModel(int id, BelroLix.Domain.PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents)
        {            		
			m_PersistentData = persistentData;
			m_ID = id;

			m_DataContainer = dCont;

			m_UpdateEvents = updateEvents;

			//subscribe to updates
			dCont.onModelUpdate += PerFrameUpdate;
        }

        #region Persistence Interface
		/// <summary>
		/// Accessors into player prefs/persistence implementation
		/// </summary>

        FormulaData m_FormulaData {
            get { return m_DataContainer.formulaData; }
        }

        CurrencyModel m_CurrencyModel
        {
			get { return m_DataContainer.currencyModel;	}
        }

        HeroModel m_HeroModel
        {
            get { return m_DataContainer.heroModel; }
        }

        MenuModel m_HeroMenuModel
        {
            get { return m_DataContainer.mainHeroMenuModel; }
        }

        System.Collections.Generic.List<SidekickModel> m_SidekickModelList
        {
            get { return m_DataContainer.sidekickModelList; }
        }

        Gameplay.Models.CollectableManagerModel m_CollectableManagerModel
        {
            get { return m_DataContainer.collectableManagerModel; }
        }

        BuffPopupModel m_BuffPopupModel
        {
            get { return m_DataContainer.buffPopupModel; }
        }

        StatTrackingModel m_StatTrackingModel
        {
            get { return m_DataContainer.statTrackingModel; }
        }
        #endregion


        #region Skill Interface
        public Data.SkillData skillData
		{
            // The skill's id is its index in the container's skill data list.
            get { return m_DataContainer.skillDataList [m_ID]; }
		}

		public string skillName
		{
            get { return skillData.skillName; }
		}

		public int unlockLevel
		{
            get { return skillData.unlockLevel; }
		}

        public double baseCost
		{
            get { return skillData.baseCost * upgradeCostReduction; }
		}

        public double bonusIncrement
		{
            get { return skillData.bonusPerLevel; }
		}

        public double startingBonus
		{
            get { return skillData.startingBonus; }
		}		

        public float cooldownDuration
		{
			get { return skillData.baseCooldownTime * cooldownReduction; }
		}

		public float skillDuration
		{
			get { return skillData.baseDuration * durationIncrease; }
		}

		public bool IsActive()
		{
			return durationTimer > 0;
		}

		public bool canActivate
        {
            get
            {
                // Usable only once unlocked (level above 0) and with no cooldown time left.
                return level > 0 && cooldownTimer <= 0;
            }
        }

        private float cooldownTimer
        {
			// Seconds of cooldown left, clamped at 0. The default start of DateTime.MinValue gives
			// a huge elapsed time, so a never-used skill reads 0.
			get { return (float)Math.Max(0, cooldownDuration - (DateTime.UtcNow - startOfCooldown).TotalSeconds); }
        }

        private float durationTimer
        {
			// Same clamp for the effect: a duration of 30 activated 12 seconds ago reads 18, and
			// it reads 0 from 30 seconds on.
			get { return (float)Math.Max(0, skillDuration - (DateTime.UtcNow - startOfActivation).TotalSeconds); }
        }

		public float GetDurationRemaining()
		{
			return durationTimer;
		}

		public int level
		{
			get
			{
				return m_PersistentData.GetValue(m_KeyLevel, 0);
			}
			set
			{
				m_PersistentData.SetValue(m_KeyLevel, value);
			}
		}
	
		public bool canAfford
        {
			// Needs both enough soft currency for the next level and a hero level at or above the
			// skill's unlock level.
			get { return m_CurrencyModel.softCurrency >= nextLevelCost && m_HeroModel.level >= unlockLevel; }
		}

		public bool isUnlocked
		{
			get { return level > 0; }
		}

		/// <summary>
		/// With a base cost of 100 and a growth rate of 1.5, level 0 pays 100, level 1 pays
		/// floor(100 × 1.5) = 150, and level 2 pays 225.
		/// </summary>
		public double nextLevelCost
		{
			// Level 0 costs the plain base cost; after that the cost grows once per level.
			get { return level != 0 ? CalculateSkillCost (level) : baseCost; }
		}

		public double currentBonus
		{
			// Linear bonus: a starting bonus of 0.05 plus 0.01 per level gives 0.07 at level 3;
			// level 0 gives no bonus.
			get { return level != 0 ? skillData.startingBonus + (level - 1) * skillData.bonusPerLevel : 0.0; }
		}

		public DateTime startOfCooldown
		{
			get { return m_PersistentData.GetValue (m_KeyActivatedTime, DateTime.MinValue); }
			set { m_PersistentData.SetValue (m_KeyActivatedTime, value); }
		}

		public DateTime startOfActivation
		{
			get { return m_PersistentData.GetValue (startOfActivationKey, DateTime.MinValue); }
			set { m_PersistentData.SetValue (startOfActivationKey, value); }
		}

		public string info
		{
            get { return skillData.info; }
		}
        #endregion
        
        #region Local Logic
		/// <summary>
		/// Resets the skill to locked. A running effect is removed first so its bonus does not stay
		/// on the hero or sidekicks; then activation and level are cleared.
		/// </summary>
		public void Rewind()
		{
			if (IsActive ())
			{
				EndEffect ();
			}

			startOfActivation = DateTime.MinValue;
			level = 0;
			needsUndoing = false;
		}

		/// <summary>
		///  This is called on startup and when a save is loaded in.
		///  The use case is updated our skill values if we load progress where
		///  the skills are active.
		/// </summary>
		public void Init()
		{
			upgradeCostReduction = 1.0;
            cooldownReduction = 1.0f;

            if (level > 0)
            {
                // Passing true keeps the persisted cooldown start, so a cooldown that was running
                // in the save carries on.
                Unlock(true);

				// A skill still within its duration in the save gets its effect applied again at
				// the stored level. This also sets needsUndoing, so PerFrameUpdate ends the effect
				// on time.
				if (durationTimer > 0)
				{
					ApplyEffect (level);
				}
            }
		}

        /// <summary>
        /// This function is called after a skill level has been set to 1.
        /// </summary>
        public void Unlock(bool loadCoolDown)
        {
            // A fresh unlock clears the cooldown start so the skill can be used at once; a load
            // keeps the stored value.
            if (!loadCoolDown)
            {
                startOfCooldown = DateTime.MinValue;
            }

            if (onUnlockedCB != null)
            {
                m_UpdateEvents.AddEvent(() => { onUnlockedCB(m_ID); });
            }
		}

		/// <summary>
		/// Re-activating while active removes the old effect first, so bonuses do not stack.
		/// </summary>
		public void Activate(int effectiveLevel, bool triggerCooldown)
		{
			if (IsActive ()) {
				EndEffect ();
			}

			//track
			m_StatTrackingModel [StatTrackingData.EStatType.SkillsUsed_Any]++;

			// Remaining duration carries over by moving the start into the future. With a duration
			// of 30 and 10 seconds left, the start is set 10 seconds ahead, so durationTimer reads
			// 40; with nothing left, the start is now and the full 30 applies.
			startOfActivation = DateTime.UtcNow.Add (TimeSpan.FromSeconds (durationTimer));

			// Without triggerCooldown the effect still runs, but the cooldown start keeps its
			// previous value.
			if (triggerCooldown)
			{
				startOfCooldown = DateTime.UtcNow;
			}

			ApplyEffect (effectiveLevel);
		}

		private void ApplyEffect(int effectiveLevel)
		{
			// An effect type outside these three cases applies nothing and queues no start
			// callback.
			switch (skillData.skillEffect)
			{
			case SkillData.ESkillEffect.CriticalTaps:
				m_BuffPopupModel.ShowPopup(string.Format(HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(skillData.info), 100.0*CalculateSkillBonus()), skillData.skillName);
				m_HeroModel.criticalChance += CalculateSkillBonus (effectiveLevel);
				lastUsedBonus = CalculateSkillBonus (effectiveLevel);
				needsUndoing = true;

				//track
				m_StatTrackingModel [StatTrackingData.EStatType.TotalCriticalSkillUsage]++;

				if (onSkillStart != null)
				{
					m_UpdateEvents.AddEvent(() => { onSkillStart(m_ID, true); });
				}
				break;
			case SkillData.ESkillEffect.SidekickSpeedBoost:
				m_BuffPopupModel.ShowPopup(string.Format(HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(skillData.info), 100.0*CalculateSkillBonus()), skillData.skillName);
                m_SidekickModelList.ForEach (x => {
                    x.attackSpeedModifier += CalculateSkillBonus (effectiveLevel);
                });
				lastUsedBonus = CalculateSkillBonus(effectiveLevel);
				needsUndoing = true;

				//track
				m_StatTrackingModel [StatTrackingData.EStatType.TotalSidekickSkillUsage]++;

				if (onSkillStart != null)
				{
					m_UpdateEvents.AddEvent(() => { onSkillStart(m_ID, true); });
				}
				break;
			// Instant damage is one-shot: it deals tap damage times the bonus (tap damage 50 with
			// bonus 3 gives 150) and leaves needsUndoing unset, so no EndEffect follows. Its start
			// callback passes false for the timer flag.
			case SkillData.ESkillEffect.InstantDamage:
				m_BuffPopupModel.ShowPopup(string.Format(HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(skillData.info), CalculateSkillBonus()), skillData.skillName);

				m_DataContainer.enemyModel.TakeDamage(m_HeroModel.tapDamage * CalculateSkillBonus (effectiveLevel), false, true, false);

				//track
				m_StatTrackingModel [StatTrackingData.EStatType.TotalInstantSkillUsage]++;

				if (onSkillStart != null)
				{
					m_UpdateEvents.AddEvent(() => { onSkillStart(m_ID, false); });
				}
				break;
			}
		}

		/// <summary>
		/// Hides the buff popup for every effect, then takes back lastUsedBonus for the two lasting
		/// effects. Instant damage has nothing to revert and sends no completion callback.
		/// </summary>
		public void EndEffect()
		{
			m_BuffPopupModel.HidePopup();

			switch (skillData.skillEffect)
			{
			case SkillData.ESkillEffect.CriticalTaps:
				m_HeroModel.criticalChance -= lastUsedBonus;
				if (onSkillComplete != null)
				{
					m_UpdateEvents.AddEvent(() => { onSkillComplete(m_ID); });
				}
				break;
			case SkillData.ESkillEffect.SidekickSpeedBoost:
                m_SidekickModelList.ForEach (x => {
                    x.attackSpeedModifier -= lastUsedBonus;
                });
				if (onSkillComplete != null)
				{
					m_UpdateEvents.AddEvent(() => { onSkillComplete(m_ID); });
				}
				break;
			}
		}

		public void LevelUp()
		{
			if (level == 0)
			{
				// Runs while level is still 0, which clears any cooldown before the first level is
				// bought.
				Unlock(false);
			}

			// The cost is read before level++, so the player pays for the level being bought: 100
			// to go from 0 to 1 in the example above.
			m_CurrencyModel.SubtractSoftCurrency(nextLevelCost);
			level++;

            //run callback
            if (onLevelUpCB != null)
            {
                m_UpdateEvents.AddEvent(() => { onLevelUpCB(m_ID); });
            }
        }
        #endregion

		#region Math Formulas 
        public double CalculateSkillCost()
        {
            return CalculateSkillCost(level);
        }

        public double CalculateSkillCost(int desiredLevel)
        {
            // Geometric growth: floor(baseCost × rate^desiredLevel).
            return Math.Floor(baseCost * Math.Pow(skillData.costGrowthRate.GetGrowthRate(), desiredLevel));
        }

        public double CalculateSkillBonus()
        {
            return CalculateSkillBonus(level);
        }

        public double CalculateSkillBonus(int desiredLevel)
        {
            return desiredLevel != 0 ? skillData.startingBonus + (desiredLevel - 1) * skillData.bonusPerLevel : 0.0;
        }
        #endregion

        /// <summary>
        /// Runs on each model update. The cooldown callback fires every frame, even at 0; the
        /// duration callback fires only while the skill is active.
        /// </summary>
        void PerFrameUpdate ()
		{
			if (updateCooldownTimer != null) updateCooldownTimer (m_ID, cooldownTimer, cooldownDuration);
			if (updateDurationTimer != null && IsActive ()) updateDurationTimer (m_ID, durationTimer);
            
            // Ends a lasting effect once, on the first frame its duration reaches 0.
            if (needsUndoing && !IsActive ()) {
                EndEffect ();
                needsUndoing = false;
            }
		}
	}
}
