using System.Collections.Generic;
using Data;

namespace UI.Models
{
	/// <summary>
	/// Picks the consumable a reward drops. A drop of the asked rarity is upgraded to the rarest
	/// rarity with the data's chance plus the perk bonus in extraUltraRareChance.
	/// </summary>
	public class ConsumableDropRateModel
	{
		private DataContainer m_DataContainer;

		/// <summary>
		/// Added by perks after Init resets it, e.g. 0.05 for five more drops in a hundred.
		/// </summary>
		public float extraUltraRareChance;

		public ConsumableDropRateModel(DataContainer dCont)
		{
			m_DataContainer = dCont;
		}

		/// <summary>
		/// Gold piles are paid out when bought in the shop, so they never drop.
		/// </summary>
		private List<ConsumableData> m_DropList
		{
			get { return m_DataContainer.consumableData.FindAll(x => x.m_Effect != EConsumableEffect.GoldPile); }
		}

		public float ultraRareChance
		{
			get { return m_DataContainer.dropRateData.ultraRareChance + extraUltraRareChance; }
		}

		public void Init()
		{
			extraUltraRareChance = 0f;
		}

		/// <summary>
		/// Each consumable of the chosen rarity is equally likely; with none of the asked rarity
		/// one of the rarest drops. The data must hold at least one droppable consumable.
		/// </summary>
		public ConsumableData GetRandomConsumable(EConsumableRarity rarity)
		{
			List<ConsumableData> dropList = m_DropList;
			EConsumableRarity rarest = dropList[0].m_Rarity;
			dropList.ForEach(x => { if (x.m_Rarity > rarest) { rarest = x.m_Rarity; } });

			List<ConsumableData> candidates = dropList.FindAll(x => x.m_Rarity == rarity);
			if (UnityEngine.Random.Range(0f, 1f) < ultraRareChance || candidates.Count == 0)
			{
				candidates = dropList.FindAll(x => x.m_Rarity == rarest);
			}
			return candidates[UnityEngine.Random.Range(0, candidates.Count)];
		}
	}
}
