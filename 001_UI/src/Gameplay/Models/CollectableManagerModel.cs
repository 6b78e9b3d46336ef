using Data;
using Scripts;

namespace Gameplay.Models
{
	/// <summary>
	/// Hands every drop of the game to the collectable view: soft currency coins, hard currency,
	/// event points and consumables. It holds no currency itself; the collected hard currency comes
	/// back through ProcessHardCurrency for the inventory to add.
	/// </summary>
	public class CollectableManagerModel
	{
		public delegate void SpawnSCCoinsEvent(int numCoins, double valueOfEachCoin, int remainder);
		public delegate void SpawnCoinsEvent(int numCoins);
		public delegate void SpawnConsumableEvent(ConsumableData consumable);
		public delegate void OnDisplayHC();
		public delegate void OnProcessHC(double value);

		/// <summary>
		/// Also called directly by the daily challenge and tournament rewards, so the collectable
		/// controller subscribes before any reward is granted.
		/// </summary>
		public SpawnSCCoinsEvent spawnSCCoinsEvent;
		public SpawnCoinsEvent spawnHCCoinsEvent;
		public SpawnCoinsEvent spawnEventPointCoinsEvent;
		public SpawnConsumableEvent spawnConsumableEvent;
		public OnDisplayHC onDisplayHC;
		public OnProcessHC onProcessHC;

		private ViewUpdateEvents m_UpdateEvents;

		public CollectableManagerModel(ViewUpdateEvents updateEvents)
		{
			m_UpdateEvents = updateEvents;
		}

		/// <summary>
		/// numCoins coins worth valueOfEachCoin each, one of them carrying remainder more, as
		/// FormulaData.ComputeValueOfCoinsDropped splits a payout.
		/// </summary>
		public void SpawnSoftCurrencyCoins(int numCoins, double valueOfEachCoin, int remainder)
		{
			if (spawnSCCoinsEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { spawnSCCoinsEvent(numCoins, valueOfEachCoin, remainder); });
			}
		}

		/// <summary>
		/// One coin per unit of hard currency.
		/// </summary>
		public void SpawnHardCurrencyCoins(int amount)
		{
			if (spawnHCCoinsEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { spawnHCCoinsEvent(amount); });
			}
		}

		public void SpawnEventPointCoins(int amount)
		{
			if (spawnEventPointCoinsEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { spawnEventPointCoinsEvent(amount); });
			}
		}

		public void SpawnConsummable(ConsumableData consumable)
		{
			if (spawnConsumableEvent != null)
			{
				m_UpdateEvents.AddEvent(() => { spawnConsumableEvent(consumable); });
			}
		}

		/// <summary>
		/// Hard currency coins started flying to the counter.
		/// </summary>
		public void DisplayHardCurrency()
		{
			if (onDisplayHC != null)
			{
				m_UpdateEvents.AddEvent(() => { onDisplayHC(); });
			}
		}

		/// <summary>
		/// Hard currency coins reached the counter and are added to the balance.
		/// </summary>
		public void ProcessHardCurrency(double value)
		{
			if (onProcessHC != null)
			{
				m_UpdateEvents.AddEvent(() => { onProcessHC(value); });
			}
		}
	}
}
