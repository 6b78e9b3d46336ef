using BelroLix.Domain;
using Data;
using Gameplay.Models;
using Scripts;
using UnityEngine;

namespace UI.Models
{
	/// <summary>
	/// The rift's satyr: it comes back after a random spell of play time, stays for a while, and a
	/// tap on it gives gold at once or, when a rewarded ad is loaded, offers hard currency, a big
	/// gold pile or a rare consumable for watching one. The time to its next visit is saved.
	/// </summary>
	public class RiftModel
	{
		private const string k_TimeUntilNextRiftKey = "time_until_next_rift";
		private const int k_CoinsPerGift = 10;

		public enum ERiftRewardType
		{
			SoftCurrency,
			SoftCurrency_Ad,
			HardCurrency_Ad,
			Consumable_Ad,
		}

		public delegate void RiftEvent();
		public RiftEvent onSpawnRiftRequestEvent;
		public RiftEvent onHideRiftEvent;

		/// <summary>
		/// The satyr is on screen and can be tapped.
		/// </summary>
		public bool isSatyrActive;
		/// <summary>
		/// The current satyr was tapped; set back when the next one comes.
		/// </summary>
		public bool satyrClicked;
		/// <summary>
		/// An ad offer of the satyr is open; no satyr comes until it is over.
		/// </summary>
		public bool adActive;

		/// <summary>
		/// The amounts the open ad offer showed, granted unchanged when it is claimed.
		/// </summary>
		public int m_HardCurrencyAdRewardOffered;
		public double m_SoftCurrencyAdRewardOffered;

		private DataContainer m_DataContainer;
		private ViewUpdateEvents m_UpdateEvents;
		private PersistentData m_PersistentData;

		private float m_SatyrTimeLeft;

		public RiftModel(DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData)
		{
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
			m_PersistentData = persistentData;

			m_DataContainer.onModelUpdate += PerFrameUpdate;
		}

		public RiftData m_RiftData { get { return m_DataContainer.riftData; } }
		private CollectableManagerModel m_CollectableManagerModel { get { return m_DataContainer.collectableManagerModel; } }

		public ERiftRewardType currentRewardType { get; private set; }

		public ConsumableData consumableAdRewardCached { get; private set; }

		public int hardCurrencyReward { get { return m_RiftData.hardCurrencyReward; } }

		/// <summary>
		/// A number of the current enemy's gold drops, with the currency multipliers: the ad offer
		/// is worth softCurrencyAdReward of them, the plain gift softCurrencyReward.
		/// </summary>
		public double softCurrencyReward
		{
			get
			{
				int level = m_DataContainer.gameplayModel.inDungeon ? m_DataContainer.dailyDungeonModel.difficultyLevel : m_DataContainer.progressionModel.stageProgression;
				double enemyGold = m_DataContainer.currencyModel.ApplyMultipliers(m_DataContainer.formulaData.CalculateEnemyGoldDropped(level));
				return enemyGold * (currentRewardType == ERiftRewardType.SoftCurrency_Ad ? m_RiftData.softCurrencyAdReward : m_RiftData.softCurrencyReward);
			}
		}

		/// <summary>
		/// Play time left until the next satyr; below zero when none is planned yet.
		/// </summary>
		private double m_TimeUntilNextRift
		{
			get { return m_PersistentData.GetValue(k_TimeUntilNextRiftKey, -1d); }
			set { m_PersistentData.SetValue(k_TimeUntilNextRiftKey, value); }
		}

		/// <summary>
		/// A new play session plans the next satyr afresh.
		/// </summary>
		public void StartSession()
		{
			if (!isSatyrActive)
			{
				ScheduleNextRift();
			}
		}

		private void ScheduleNextRift()
		{
			m_TimeUntilNextRift = Random.Range(m_RiftData.minSpawnTime, m_RiftData.maxSpawnTime);
		}

		/// <summary>
		/// The clock stops while an ad offer is open; an untapped satyr leaves when its time is up.
		/// </summary>
		private void PerFrameUpdate()
		{
			if (adActive)
			{
				return;
			}

			if (isSatyrActive)
			{
				if (!satyrClicked)
				{
					m_SatyrTimeLeft -= Time.deltaTime;
					if (m_SatyrTimeLeft <= 0f)
					{
						isSatyrActive = false;
						if (onHideRiftEvent != null)
						{
							m_UpdateEvents.AddEvent(() => { onHideRiftEvent(); });
						}
					}
				}
				return;
			}

			if (m_TimeUntilNextRift < 0d)
			{
				ScheduleNextRift();
				return;
			}

			m_TimeUntilNextRift -= Time.deltaTime;
			if (m_TimeUntilNextRift <= 0d)
			{
				SpawnRift();
			}
		}

		private void SpawnRift()
		{
			isSatyrActive = true;
			satyrClicked = false;
			m_SatyrTimeLeft = m_RiftData.activeTime;
			ScheduleNextRift();

			if (onSpawnRiftRequestEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { onSpawnRiftRequestEvent(); });
			}
		}

		/// <summary>
		/// Decides what the tapped satyr gives. True when it offers an ad (only while one is loaded,
		/// at the rift data's chance), the reward picked evenly among the three ad rewards; false
		/// for the plain gold gift.
		/// </summary>
		public bool GenerateRewardOrAd()
		{
			if (m_DataContainer.adModel.adLoaded && Random.Range(0f, 1f) < m_RiftData.adOfferChance)
			{
				currentRewardType = (ERiftRewardType)Random.Range((int)ERiftRewardType.SoftCurrency_Ad, (int)ERiftRewardType.Consumable_Ad + 1);
				if (currentRewardType == ERiftRewardType.Consumable_Ad)
				{
					consumableAdRewardCached = m_DataContainer.dropRateModel.GetRandomConsumable(EConsumableRarity.Rare);
				}
				return true;
			}

			currentRewardType = ERiftRewardType.SoftCurrency;
			return false;
		}

		/// <summary>
		/// Grants the reward GenerateRewardOrAd chose; ad rewards give what the offer showed.
		/// </summary>
		public void ActivateReward()
		{
			switch (currentRewardType)
			{
				case ERiftRewardType.SoftCurrency:
					SpawnGold(softCurrencyReward);
					break;
				case ERiftRewardType.SoftCurrency_Ad:
					SpawnGold(m_SoftCurrencyAdRewardOffered);
					break;
				case ERiftRewardType.HardCurrency_Ad:
					m_CollectableManagerModel.SpawnHardCurrencyCoins(m_HardCurrencyAdRewardOffered);
					break;
				case ERiftRewardType.Consumable_Ad:
					m_CollectableManagerModel.SpawnConsummable(consumableAdRewardCached);
					break;
			}

			m_DataContainer.statTrackingModel[StatTrackingData.EStatType.SatyrGiftsCollected] += 1;
			adActive = false;
		}

		private void SpawnGold(double gold)
		{
			int coins = k_CoinsPerGift;
			m_DataContainer.formulaData.ComputeValueOfCoinsDropped(ref coins, gold, out double valueOfEachCoin, out int remainder);
			m_CollectableManagerModel.SpawnSoftCurrencyCoins(coins, valueOfEachCoin, remainder);
		}
	}
}
