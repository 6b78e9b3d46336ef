using Data;
using Gameplay.Models;
using Gameplay.Views;
using UI.Models;

namespace UI.Controllers
{
    /// <summary>
    /// Turns the drops of the collectable model into coins and consumables on stage, and credits
    /// what the player collects: soft currency and event points to the currency model, hard
    /// currency back through the collectable model, consumables to the inventory. The player's hits
    /// fly as damage numbers from the same string particle manager the coins use.
    /// </summary>
    public class CollectableManagerController
    {
        /// <summary>
        /// A coin tapped before it collects itself keeps its value.
        /// </summary>
        private const double k_TouchMultiplier = 1d;

        private CollectableManagerView m_MainView;
        private DataContainer m_DataContainer;

        private CollectableManagerModel m_CollectableManagerModel { get { return m_DataContainer.collectableManagerModel; } }
        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        private InventoryModel m_InventoryModel { get { return m_DataContainer.inventoryModel; } }
        private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }
        private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

        public CollectableManagerController(DataContainer dataContainer, CollectableManagerView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

            m_CollectableManagerModel.spawnSCCoinsEvent += SpawnSoftCurrencyCoins;
            m_CollectableManagerModel.spawnHCCoinsEvent += (amount) => { SpawnCoins(ECurrencyType.Hard, amount); };
            m_CollectableManagerModel.spawnEventPointCoinsEvent += (amount) => { SpawnCoins(ECurrencyType.EventPoint, amount); };
            m_CollectableManagerModel.spawnConsumableEvent += SpawnConsumable;

            m_MainView.collectionStart += OnCollectionStart;
            m_MainView.collectionEnd += OnCollectionEnd;

            m_EnemyModel.takeDamageEvent += OnEnemyTakeDamage;
        }

        /// <summary>
        /// The first coin also carries the remainder.
        /// </summary>
        private void SpawnSoftCurrencyCoins(int numCoins, double valueOfEachCoin, int remainder)
        {
            for (int i = 0; i < numCoins; i++)
            {
                m_MainView.SpawnCurrency(ECurrencyType.Soft, i == 0 ? valueOfEachCoin + remainder : valueOfEachCoin, k_TouchMultiplier);
            }
        }

        /// <summary>
        /// One coin for each unit.
        /// </summary>
        private void SpawnCoins(ECurrencyType type, int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                m_MainView.SpawnCurrency(type, 1d, k_TouchMultiplier);
            }
        }

        private void SpawnConsumable(ConsumableData consumable)
        {
            m_MainView.SpawnConsumable(consumable.m_ConsumableIcon, () => { m_InventoryModel.AddConsumable(consumable); });
        }

        private void OnCollectionStart(ECurrencyType type, double value)
        {
            if (type == ECurrencyType.Soft)
            {
                m_StatTrackingModel[StatTrackingData.EStatType.TotalCoinsCollected] += 1;
            }
            else if (type == ECurrencyType.Hard)
            {
                m_CollectableManagerModel.DisplayHardCurrency();
            }
        }

        /// <summary>
        /// Called with the total of each currency whose coins reached their counter this frame.
        /// </summary>
        private void OnCollectionEnd(ECurrencyType type, double value)
        {
            switch (type)
            {
                case ECurrencyType.Soft:
                    m_CurrencyModel.AddSoftCurrency(value);
                    break;
                case ECurrencyType.Hard:
                    m_CollectableManagerModel.ProcessHardCurrency(value);
                    break;
                case ECurrencyType.EventPoint:
                    m_CurrencyModel.eventPoints += (int)value;
                    break;
            }
        }

        private void OnEnemyTakeDamage(double dmg, bool isCrit, bool isPlayer)
        {
            if (isPlayer)
            {
                m_MainView.m_StringParticleManager.FireDamageParticle(dmg, isCrit);
            }
        }
    }
}
