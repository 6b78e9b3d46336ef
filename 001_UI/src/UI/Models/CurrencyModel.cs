/*
 * Keeps soft currency, hard currency and event points in PersistentData, along with the run-time
 * gold multipliers used to price gold drops. The setters clamp negative currency to zero. A change
 * to soft currency refreshes the hero and every sidekick model before the change is queued for the
 * view. ApplyMultipliers is the shared pricing step, and the gold pile methods use it to turn a
 * boss-level drop into spawned coins.
 */
using System;
using System.Collections.Generic;
using Data;
using Gameplay.Models;
using BelroLix.Domain;
using Scripts;
using Gameplay;
using UnityEngine;

namespace UI.Models
{
	public class CurrencyModel
	{
		// Delegates
		public delegate void OnCurrencyChangedEvent(double goldAmount);
		public delegate void OnHardCurrencyChanged(int hcAmount);

		// Keys
		private const string k_KeyGoldAmount = "soft_currency";
		private const string k_KeyHardCurrencyAmount = "key_hard_currency";
		private const string k_EventPointsAmountKey = "event_points_amount_key";

		// Current values
		private PersistentData m_PersistentData;
		private ViewUpdateEvents m_UpdateEvents;
		private DataContainer m_DataContainer;

		public OnCurrencyChangedEvent onSoftCurrencyChangedEvent;
		public OnHardCurrencyChanged onHardCurrencyChangedEvent;
		public OnHardCurrencyChanged onEventPointsChanged;

		//Multipliers -> round-end related
		public double goldMultiplier = 1d;
		public double enemyGoldMultiplier = 1d;
		public double bossGoldMultiplier = 1d;
		public double onlineGoldMultiplier = 1d;		
		public double tenTimesGoldChance;

		public CurrencyModel(PersistentData persistentData, ViewUpdateEvents updateEvents, DataContainer dataContainer)
		{
			m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;
			m_DataContainer = dataContainer;
		}

		private FormulaData m_FormulaData => m_DataContainer.formulaData;

		private IdleAbilityModel m_IdleAbilityModel => m_DataContainer.idleAbilityModel;
		private StatTrackingModel m_StatTrackingModel => m_DataContainer.statTrackingModel;
		private HeroModel m_HeroModel => m_DataContainer.heroModel;
		private List<SidekickModel> m_SidekickModelList => m_DataContainer.sidekickModelList;

		/// <summary>
		/// A negative write is stored as 0 with a warning. After storing, every sidekick and the
		/// hero run UpdateModel, and the queued event reads the stored value back.
		/// </summary>
		public double softCurrency
		{
			get { return m_PersistentData.GetValue(k_KeyGoldAmount, 0d); }

			set
			{
				if(value < 0d)
				{
					value = 0d;
					Debug.LogWarning("Negative money!");
				}

				m_PersistentData.SetValue(k_KeyGoldAmount, value);

				for (int i = 0; i < m_SidekickModelList.Count; i++)
				{
					m_SidekickModelList[i].UpdateModel();
				}

				m_HeroModel.UpdateModel();

				// Raise Event
				if (onSoftCurrencyChangedEvent != null)
				{
					m_UpdateEvents.AddEvent(() => { onSoftCurrencyChangedEvent(softCurrency); });
				}
			}
		}

		public int hardCurrency
		{
			get { return m_PersistentData.GetValue(k_KeyHardCurrencyAmount, 0); }

			set
			{
				if (value < 0)
				{
					value = 0;
					Debug.LogWarning("Negative hard currency!");
				}

				m_PersistentData.SetValue(k_KeyHardCurrencyAmount, value);

				// Raise Event
				if (onHardCurrencyChangedEvent != null)
				{
					m_UpdateEvents.AddEvent(() => { onHardCurrencyChangedEvent(hardCurrency); });
				}
			}
		}

		/// <summary>
		/// Unlike the other currencies there is no clamp here. The callback gets the value as
		/// written and is queued before the value is stored.
		/// </summary>
		public int eventPoints
		{
			get
			{
				return m_PersistentData.GetValue(k_EventPointsAmountKey, 0);
			}

			set
			{
				if (onEventPointsChanged != null)
				{
					m_UpdateEvents.AddEvent(() => { onEventPointsChanged(value); });
				}
				m_PersistentData.SetValue(k_EventPointsAmountKey, value);
			}
		}

		/// <summary>
		/// Also adds the value to MoneyEarned and raises MaxCoinsReached to the new balance if that
		/// is higher.
		/// </summary>
		public void AddSoftCurrency(double value)
		{
			softCurrency += value;
			m_StatTrackingModel[Data.StatTrackingData.EStatType.MoneyEarned] += value;
			m_StatTrackingModel[Data.StatTrackingData.EStatType.MaxCoinsReached] = Math.Max(m_StatTrackingModel[Data.StatTrackingData.EStatType.MaxCoinsReached], softCurrency);
		}

		/// <summary>
		/// Clamps before calling the setter, so overspending sets 0 without the warning that the
		/// setter would log.
		/// </summary>
		public void SubtractSoftCurrency(double value)
		{
			softCurrency = Math.Max(0d, softCurrency - value);
		}



		public void AddHardCurrency(int hcAdded)
		{
			hardCurrency += hcAdded;
		}

		public void SubtractHardCurrency(int hcSpent)
		{
			hardCurrency -= hcSpent;
		}




		public void Rewind()
		{
			softCurrency = 0;
		}

		/// <summary>
		/// The multipliers are plain fields, not persisted, so they return to neutral here. Hard
		/// currency is re-announced so the views show the stored amount.
		/// </summary>
		public void Init()
		{
			goldMultiplier = 1;
			enemyGoldMultiplier = 1;
			bossGoldMultiplier = 1;
			onlineGoldMultiplier = 1;
			tenTimesGoldChance = 0;

			if (onHardCurrencyChangedEvent != null) { m_UpdateEvents.AddEvent(() => { onHardCurrencyChangedEvent(hardCurrency); }); }
		}

		public double prestigePointValue => m_DataContainer.formulaData.m_PrestigeBonusIncomeValue + m_DataContainer.progressionModel.prestigeValueBonus;
		/// <summary>
		/// Example: 10 points at a value of 0.1 give a bonus of 1, which ApplyMultipliers turns
		/// into a factor of 2.
		/// </summary>
		public double totalPrestigePointBonus => m_DataContainer.progressionModel.prestigePoints* prestigePointValue;

		/// <summary>
		/// Multiplies by goldMultiplier, by the idle ability multiplier only while its bonus time
		/// remains, and by 1 plus the prestige bonus. Example: 100 gold with goldMultiplier 2, no
		/// idle bonus and a prestige bonus of 1 gives 100 * 2 * 2 = 400.
		/// </summary>
		public double ApplyMultipliers(double goldValue)
		{
			goldValue *= goldMultiplier;

			if (m_IdleAbilityModel.bonusTimeRemaining.TotalSeconds > 0d)
			{
				goldValue *= m_IdleAbilityModel.idleAbilityData.multiplier;
			}

			goldValue *= 1d + totalPrestigePointBonus;

			return goldValue;
		}

		public double UseGoldPilePotentialCollection(double multiplier)
		{
			int progression = m_DataContainer.progressionModel.stageProgression;
			// Rounds the stage up to a multiple of 5: 12 becomes 15, while 15 and 0 stay as they
			// are.
			progression = ((int)(5 * Math.Ceiling(progression / 5d)));
			var goldAmount = m_FormulaData.CalculateEnemyGoldDropped(progression);
			goldAmount *= m_FormulaData.m_BossGoldMultiplier;
			goldAmount *= bossGoldMultiplier;

			goldAmount = ApplyMultipliers(goldAmount);
			goldAmount *= multiplier;
			return goldAmount;
		}
		

		public void UseGoldPile(double multiplier, int numCoins)
		{
			double goldAmount = UseGoldPilePotentialCollection(multiplier);			
			int amountDropped = numCoins;
			// The coin count goes in by ref and the formula may change it; the formula also
			// returns each coin's value and a remainder. The adjusted count is what gets spawned.
			m_FormulaData.ComputeValueOfCoinsDropped(ref amountDropped, goldAmount, out double valueOfEachCoin, out int remainder);
			m_DataContainer.collectableManagerModel.SpawnSoftCurrencyCoins(amountDropped, valueOfEachCoin, remainder);
		}
	}
}
