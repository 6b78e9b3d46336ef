using System.Collections.Generic;
using BelroLix.Domain;
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// The sidekick buy menu: reveals each sidekick once the one before it is bought, and keeps
	/// the prices, the total damage and each sidekick's share of it current.
	/// </summary>
	public class SidekickMenuModel : MenuModel
	{
		public SidekickMenuModel(DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData) : base(dCont, updateEvents, persistentData) {}

		public delegate void OnRewind();
		public OnRewind onRewind;

		private List<SidekickModel> m_SidekickModelList
		{
			get { return m_DataContainer.sidekickModelList; }
		}

		/// <summary>
		/// Summed on every read, so burnout, perks and level-ups show at once.
		/// </summary>
		public double totalSidekickDps
		{
			get
			{
				double total = 0d;
				for (int i = 0; i < m_SidekickModelList.Count; i++)
				{
					total += m_SidekickModelList[i].totalDps;
				}
				return total;
			}
		}

		/// <summary>
		/// Any level bought outside the menu (quick buy, consumables) also reveals the next
		/// sidekick.
		/// </summary>
		public void Init()
		{
			m_SidekickModelList.ForEach(x => x.onSidekickLeveledUp += (id) => UpdateSidekicks());
		}

		/// <summary>
		/// The first sidekick and any sidekick whose predecessor is bought are shown; each
		/// visible sidekick then prices its next step for the current denomination.
		/// </summary>
		public void UpdateSidekicks()
		{
			for (int i = 0; i < m_SidekickModelList.Count; i++)
			{
				if (!m_SidekickModelList[i].isVisible && (i == 0 || m_SidekickModelList[i].isPurchased || m_SidekickModelList[i - 1].isPurchased))
				{
					m_SidekickModelList[i].isVisible = true;
				}
				m_SidekickModelList[i].UpdateModel();
			}

			double total = totalSidekickDps;
			for (int i = 0; i < m_SidekickModelList.Count; i++)
			{
				// Share of the band's damage in percent, e.g. 25 of 100 DPS gives 25.
				m_SidekickModelList[i].dpsPercentage = total > 0d ? 100d * m_SidekickModelList[i].totalDps / total : 0d;
			}
		}

		public void Rewind()
		{
			if (onRewind != null)
			{
				m_UpdateEvents.AddEvent(() => { onRewind(); });
			}
		}
	}
}
