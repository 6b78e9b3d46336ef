using System.Collections.Generic;
using Data;
using HfxLocalization.UI;
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// A passive skill the main hero earns by reaching a level. Nothing is saved: whether it holds
	/// comes from the hero's level, checked once per frame, and its buff is added while it holds.
	/// </summary>
	public class MainHeroProgressSkillModel
	{
		public delegate void OnSkillUnlock();
		public OnSkillUnlock onSkillUnlock;

		private int m_ID;
		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;
		private bool m_BuffApplied;
		private int m_LastHeroLevel;

		public MainHeroProgressSkillModel(int id, DataContainer dCont, ViewUpdateEvents updateEvents)
		{
			m_ID = id;
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
			// A level reached before this run reapplies the buff without a popup.
			m_LastHeroLevel = m_HeroModel.level;
			m_DataContainer.onModelUpdate += UpdateModel;
		}

		public MainHeroProgressSkillData progressSkillData { get { return m_DataContainer.mainHeroProgressSkillData[m_ID]; } }
		public SidekickSkillData skillData { get { return progressSkillData.skillData; } }
		public int unlockLevel { get { return progressSkillData.unlockLevel; } }
		public bool isUnlocked { get { return m_HeroModel.level >= unlockLevel; } }

		private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
		private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }
		private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
		private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }

		/// <summary>
		/// Adds the buff when the hero reaches the unlock level and takes it back when the level
		/// drops below it again; only a level reached during play shows the popup and the event.
		/// </summary>
		public void UpdateModel()
		{
			int heroLevel = m_HeroModel.level;
			if (isUnlocked && !m_BuffApplied)
			{
				ApplyBuff(1d);
				if (m_LastHeroLevel < unlockLevel)
				{
					m_DataContainer.buffPopupModel.ShowPopup(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(skillData.info), NumberStringGenerator.GetStringWithDecimals(skillData.buffAmount * 100)), skillData.skillName);
					if (onSkillUnlock != null)
					{
						m_UpdateEvents.AddEvent(() => { onSkillUnlock(); });
					}
				}
			}
			else if (!isUnlocked && m_BuffApplied)
			{
				ApplyBuff(-1d);
			}
			m_LastHeroLevel = heroLevel;
		}

		/// <summary>
		/// Takes the buff back before a rewind resets the multipliers; the next frame adds it
		/// again, without a popup, if the rewound hero still holds the level.
		/// </summary>
		public void Rewind()
		{
			if (m_BuffApplied)
			{
				ApplyBuff(-1d);
			}
			m_LastHeroLevel = m_HeroModel.level;
		}

		/// <summary>
		/// Sign 1 adds the buff, -1 removes it, on the same targets as a sidekick skill.
		/// </summary>
		private void ApplyBuff(double sign)
		{
			double amount = sign * skillData.buffAmount;
			switch (skillData.buffType)
			{
				case SidekickSkillData.EHeroSkillBuffType.allDamage:
					m_HeroModel.damageMultiplier += amount;
					m_SidekickModelList.ForEach(x => x.damageMultiplier += amount);
					break;

				case SidekickSkillData.EHeroSkillBuffType.sidekickDamage:
					m_SidekickModelList.ForEach(x => x.damageMultiplier += amount);
					break;

				case SidekickSkillData.EHeroSkillBuffType.tapDamage:
					m_HeroModel.damageMultiplier += amount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.critChance:
					m_HeroModel.criticalChance += amount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.critDamage:
					m_HeroModel.criticalDamage += amount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.tapDamageFromDPS:
					m_HeroModel.damageFromSidekicks += amount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.goldDropped:
					m_CurrencyModel.goldMultiplier += amount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.portAPottyGold:
					m_EnemyModel.extraGoldenFleeceMultiplier += amount;
					break;

				case SidekickSkillData.EHeroSkillBuffType.extraBossDamage:
					m_EnemyModel.extraBossDamage += amount;
					break;
			}
			m_BuffApplied = sign > 0d;
			m_HeroModel.UpdateModel();
		}
	}
}
