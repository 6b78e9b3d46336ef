using System.Collections.Generic;
using BelroLix.Domain;
using Data;
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// The rewind (encore, prestige) menu: the fans a rewind would earn, the perks on sale and
	/// owned, and the rewind itself, which takes the run back to its start and keeps the perks.
	/// </summary>
	public class RewindMenuModel : MenuModel
	{
		public RewindMenuModel(DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData) : base(dCont, updateEvents, persistentData) {}

		public delegate void OnRewind();
		public OnRewind onRewind;

		private List<PerkModel> m_PerkModelList { get { return m_DataContainer.perkModelList; } }
		private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
		private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
		private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }
		private List<SkillModel> m_SkillModelList { get { return m_DataContainer.skillModelList; } }

		/// <summary>
		/// Fans (prestige points) for rewinding now: the formula's reward for the current stage
		/// times the prestige bonus from perks and outfits, rounded down.
		/// </summary>
		public int prestigeReward
		{
			get { return (int)(m_DataContainer.formulaData.CalculatePrestigeProgressReward(m_ProgressionModel.stageProgression) * m_ProgressionModel.prestigeBonus); }
		}

		/// <summary>
		/// Tiers open one at a time: the unbought perks of the first tier that still has any, in
		/// data order.
		/// </summary>
		public List<PerkData> GetPerksForSale()
		{
			var perksForSale = new List<PerkData>();
			foreach (PerkTier tier in m_DataContainer.perkTiers)
			{
				foreach (PerkData perkData in tier.m_Perks)
				{
					if (m_PerkModelList.Find(x => x.perkData == perkData).level == 0)
					{
						perksForSale.Add(perkData);
					}
				}
				if (perksForSale.Count > 0)
				{
					break;
				}
			}
			return perksForSale;
		}

		/// <summary>
		/// Owned perks in perk list order, so an index stays valid between two calls.
		/// </summary>
		public List<PerkModel> GetPurchasedPerks()
		{
			return m_PerkModelList.FindAll(x => x.level > 0);
		}

		/// <summary>
		/// Takes back what the run bought (soft currency, stage, hero, sidekick and skill levels,
		/// running consumables), then reruns the inits in DataContainer.InitModels order so the
		/// multipliers the rewound skills raised start over and perks and outfits add theirs
		/// again.
		/// </summary>
		public void RewindModels()
		{
			m_DataContainer.currencyModel.Rewind();
			m_ProgressionModel.Rewind();
			m_HeroModel.Rewind();
			m_SidekickModelList.ForEach(x => x.Rewind());
			m_SkillModelList.ForEach(x => x.Rewind());
			m_DataContainer.consumableModelList.ForEach(x => x.Rewind());
			m_DataContainer.mainHeroProgressSkillModelList.ForEach(x => x.Rewind());
			m_DataContainer.quickBuySidekickModel.Rewind();

			m_DataContainer.currencyModel.Init();
			m_DataContainer.enemyModel.Init();
			m_HeroModel.Init();
			m_ProgressionModel.Init();
			m_SidekickModelList.ForEach(x => x.Init());
			m_SidekickModelList.ForEach(x => x.InitSkills());
			m_DataContainer.variationModelList.ForEach(x => x.Init());
			m_SkillModelList.ForEach(x => x.Init());
			m_DataContainer.dropRateModel.Init();
			m_PerkModelList.ForEach(x => x.Init());

			m_DataContainer.gameplayModel.SetGameplayState(EGameplayState.Progression);
			m_DataContainer.mainHeroMenuModel.Rewind();
			m_DataContainer.sidekickMenuModel.Rewind();
			m_DataContainer.callToActionModel.UpdateNotifications();

			if (onRewind != null)
			{
				m_UpdateEvents.AddEvent(() => { onRewind(); });
			}
		}
	}
}
