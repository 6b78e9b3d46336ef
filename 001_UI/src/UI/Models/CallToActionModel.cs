using System.Collections.Generic;
using Scripts;

namespace UI.Models
{
	/// <summary>
	/// Counts what the player can buy right now for the menu badges: hero skills, new sidekicks,
	/// perks and outfits. Recounted on every currency change and whenever a caller asks.
	/// </summary>
	public class CallToActionModel
	{
		public delegate void OnNotify(int count);
		public OnNotify onPerkNotify;
		public OnNotify onSidekickNotify;
		public OnNotify onSkillNotify;
		public OnNotify onVariationNotify;

		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;

		public CallToActionModel(DataContainer dCont, ViewUpdateEvents updateEvents)
		{
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;

			m_DataContainer.currencyModel.onSoftCurrencyChangedEvent += (amount) => UpdateNotifications();
			m_DataContainer.currencyModel.onHardCurrencyChangedEvent += (amount) => UpdateNotifications();
			m_DataContainer.progressionModel.onPrestigePointsChanged += (points) => UpdateNotifications();
		}

		private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }

		/// <summary>
		/// Unbought sidekicks that are next in line (the first, or the one after a bought one) and
		/// affordable.
		/// </summary>
		public int numSidekicksNotified { get; private set; }

		public void UpdateNotifications()
		{
			int skills = m_DataContainer.skillModelList.FindAll(x => x.canAfford).Count;

			int sidekicks = 0;
			for (int i = 0; i < m_SidekickModelList.Count; i++)
			{
				if (!m_SidekickModelList[i].isPurchased && (i == 0 || m_SidekickModelList[i - 1].isPurchased) && m_SidekickModelList[i].canAfford)
				{
					sidekicks++;
				}
			}
			numSidekicksNotified = sidekicks;

			RewindMenuModel rewindMenuModel = m_DataContainer.rewindMenuModel;
			int perks = rewindMenuModel.GetPurchasedPerks().FindAll(x => x.canAfford).Count;
			foreach (var perkData in rewindMenuModel.GetPerksForSale())
			{
				if (m_DataContainer.perkModelList.Find(x => x.perkData == perkData).canAfford)
				{
					perks++;
				}
			}

			int variations = m_DataContainer.variationModelList.FindAll(x => x.shouldNotify).Count;

			Notify(onSkillNotify, skills);
			Notify(onSidekickNotify, sidekicks);
			Notify(onPerkNotify, perks);
			Notify(onVariationNotify, variations);
		}

		private void Notify(OnNotify notify, int count)
		{
			if (notify != null)
			{
				m_UpdateEvents.AddEvent(() => { notify(count); });
			}
		}
	}
}
