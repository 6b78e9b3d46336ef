/*
 * Represents one unlockable skill of a sidekick, whose unlocked flag lives in the PersistentData
 * store handed in by SidekickModel. Unlocking adds the skill's buffAmount to a multiplier or stat
 * on the hero, sidekick, currency or enemy model. Setting isUnlocked true applies the buff and
 * shows a popup. Init re-applies the buff on load without a popup, and Rewind only stores false.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using HfxLocalization.UI;
using BelroLix.Domain;
using UI.Models;

namespace UI.Models
{
	public class SidekickSkillModel
	{
		private PersistentData m_PersistentData;
		private DataContainer m_DataContainer;

		private SidekickSkillData m_SkillData;
		private int m_HeroId;
        private int m_UnlockLevel;

		public SidekickSkillModel(SidekickSkillData skillData, DataContainer dCont, int id, int unlockLevel, PersistentData persistentData)
        {
			m_DataContainer = dCont;
            m_PersistentData = persistentData;

            m_SkillData = skillData;
			m_HeroId = id;
            m_UnlockLevel = unlockLevel;
        }

		public SidekickSkillData skillData { get{ return m_SkillData; } }
		public string skillName { get{ return m_SkillData.skillName; } }
		public Sprite skillGraphic { get{ return m_SkillData.skillGraphic; } }
		public double buffAmount { get{ return m_SkillData.buffAmount; } }
		public SidekickSkillData.EHeroSkillBuffType skillBuff {get{ return m_SkillData.buffType; } }

		HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
		List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }
		private CurrencyModel m_CurrencyModel {get { return m_DataContainer.currencyModel; } }
		private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }
		private BuffPopupModel m_PopupModel { get { return m_DataContainer.buffPopupModel; } }

		private string m_KeyIsUnlocked = "is_unlocked";

		public int unlockLevel { get { return m_UnlockLevel; } }
        /// <summary>
        /// The setter applies the buff on every true assignment, even if the skill is already
        /// unlocked; SidekickModel filters to locked skills first. The popup shows buffAmount times
        /// 100, for example 0.25 as 25.
        /// </summary>
        public bool isUnlocked
        {
			get{ return m_PersistentData.GetValue(m_KeyIsUnlocked, false); }
			set
			{
				m_PersistentData.SetValue(m_KeyIsUnlocked, value);
				if(value)
				{
					UnlockSidekickSkill();
					m_PopupModel.ShowPopup( string.Format( TextLocalizationHelper.ExpandLocPlaceholders(m_SkillData.info), NumberStringGenerator.GetStringWithDecimals(m_SkillData.buffAmount * 100) ), m_SkillData.skillName);
				}
			} 
        }

        /// <summary>
        /// Buffs are additive: a multiplier of 1.0 with buffAmount 0.5 becomes 1.5. allDamage
        /// raises the hero and every sidekick in the list, while sidekickDamage raises only the
        /// entry at this skill's hero id. A buff type not listed changes nothing.
        /// </summary>
        public void UnlockSidekickSkill()
        {
			switch(m_SkillData.buffType)
			{
				case SidekickSkillData.EHeroSkillBuffType.allDamage:
					m_HeroModel.damageMultiplier += m_SkillData.buffAmount;
					m_SidekickModelList.ForEach(x => x.damageMultiplier += m_SkillData.buffAmount);
					break;

				case SidekickSkillData.EHeroSkillBuffType.critChance:
					m_HeroModel.criticalChance += m_SkillData.buffAmount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.critDamage:
					m_HeroModel.criticalDamage += m_SkillData.buffAmount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.goldDropped:
					m_CurrencyModel.goldMultiplier += m_SkillData.buffAmount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.sidekickDamage:
					m_SidekickModelList[m_HeroId].damageMultiplier += m_SkillData.buffAmount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.portAPottyGold:
					m_EnemyModel.extraGoldenFleeceMultiplier += m_SkillData.buffAmount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.tapDamage:
					m_HeroModel.damageMultiplier += m_SkillData.buffAmount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.tapDamageFromDPS:
					m_HeroModel.damageFromSidekicks += m_SkillData.buffAmount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.extraBossDamage:
					m_EnemyModel.extraBossDamage += m_SkillData.buffAmount;
					break;
			}
        }

		/// <summary>
		/// Re-applies the buff of a skill saved as unlocked by calling UnlockSidekickSkill
		/// directly, so no popup appears and nothing is written back.
		/// </summary>
		public void Init()
		{
			if(isUnlocked)
			{
				UnlockSidekickSkill();
			}
		}

		/// <summary>
		/// Stores false only, since the setter does nothing else for false.
		/// </summary>
		public void Rewind()
		{
			isUnlocked = false;
		}
    }
}
