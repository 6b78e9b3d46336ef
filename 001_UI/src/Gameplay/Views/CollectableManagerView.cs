using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SVGImporter; 

namespace Gameplay.Views
{
    /// <summary>
    /// Simple pool-backed view system for spawning and executing various forms of collectables. 
    /// Requires a bunch of references and special markers. 
    /// </summary>
    public class CollectableManagerView : MonoBehaviour 
    {
        /// <summary>
        /// Min/max forces. Randomly impulsed in both X and Y. 
        /// </summary>
        public Vector2 minForces = -Vector2.one;
        public Vector2 maxForces = Vector2.one; 

        private void OnEnable()
        {
            // Pools.
            m_SoftCurrencyPool = new Queue<CurrencyCollectable>(softCurrencyPoolSize);
            // Event points have a pool but no pre-spawn loop, so they are created on demand in
            // SpawnCurrency.
            m_HardCurrencyPool = new Queue<CurrencyCollectable>(hardCurrencyPoolSize);
            m_EventPointPool = new Queue<CurrencyCollectable>(eventPointPoolSize);

            // Containers.
            m_ActiveCurrency = new List<CurrencyCollectable>();
            m_CollectedCurrency = new List<CurrencyCollectable>(); 

            // Spawn initial pools.
            for (int i = 0; i < softCurrencyPoolSize; ++i)
            {
                // Pooled instances start inactive and parented to spawnPoint, as set up in
                // CreateCurrency.
                m_SoftCurrencyPool.Enqueue(CreateCurrency(ECurrencyType.Soft));
            }
            for (int i = 0; i < hardCurrencyPoolSize; ++i)
            {
                m_HardCurrencyPool.Enqueue(CreateCurrency(ECurrencyType.Hard));
            }

            // Find Gameobject targets to collect towards.
            softCurrencyCollectionTarget = GameObject.FindGameObjectWithTag(scCollectionPointTag);
            hardCurrencyCollectionTarget = GameObject.FindGameObjectWithTag(hcCollectionPointTag);
            consummableCollectionTarget0 = GameObject.FindGameObjectWithTag(consummableCP0Tag);
            consummableCollectionTarget1 = GameObject.FindGameObjectWithTag(consummableCP1Tag);
            consummableCollectionTarget2 = GameObject.FindGameObjectWithTag(consummableCP2Tag);
        }

        private void OnDisable()
        {
            // Clear GO targets.
            softCurrencyCollectionTarget = null;
            hardCurrencyCollectionTarget = null;

            // Clean up pools.
            while (m_SoftCurrencyPool.Count > 0)
            {
                // Each coin's GameObject is destroyed, not only its CurrencyCollectable script.
                Destroy(m_SoftCurrencyPool.Dequeue().gameObject);
            }
            m_SoftCurrencyPool = null;

            while (m_HardCurrencyPool.Count > 0)
            {
                Destroy(m_HardCurrencyPool.Dequeue().gameObject);
            }
            m_HardCurrencyPool = null;

            while (m_EventPointPool.Count > 0)
            {
                Destroy(m_EventPointPool.Dequeue().gameObject);
            }

            // Clean up active collectables.
            for (int i = 0; i < m_ActiveCurrency.Count; ++i)
            {
                Destroy(m_ActiveCurrency[i].gameObject);
            }
            m_ActiveCurrency = null;

            // Clean up collected collectables.
            for (int i = 0; i < m_CollectedCurrency.Count; ++i)
            {
                Destroy(m_CollectedCurrency[i].gameObject);
            }
            m_CollectedCurrency = null;
        }

        /// <summary>
        /// There are two phases. Active coins count down until they are collected; collected coins
        /// then fly to the counter and return to their pool.
        /// </summary>
        private void Update()
        {
            // Grab target positions for currency collection. 
            var sCPoint = GetCollectPointFromGo(softCurrencyCollectionTarget, Vector2.zero);
            var hCPoint = GetCollectPointFromGo(hardCurrencyCollectionTarget, Vector2.zero);

            // Update all collectables. Move ones that finished the timer down into the travel list. 
            float deltaTime = Time.deltaTime;
            // The loop runs backwards so RemoveAt does not skip the next element.
            for (int i = m_ActiveCurrency.Count - 1; i >= 0; --i)
            {
                var c = m_ActiveCurrency[i];

                c.UpdateTimer(deltaTime);
                if (c.isCollected)
                {
                    m_ActiveCurrency.RemoveAt(i);
                    m_CollectedCurrency.Add(c);

                    //this lets the parent summon the particles AT the collection point, like damagescreen does with ScenecameraView
                    if (collectionStart != null)
                    {
                        // collectionStart fires once per coin when it starts flying. collectionEnd
                        // fires with totals when coins arrive.
                        collectionStart(c.ctype, c.value);
                    }
                    //this sends a string + location data to the particle manager
                    m_StringParticleManager.FireCoinParticle(c.particleString, c.transform.position, c.touched);
                }
            }

            // Calculate travel fraction.
            float travelFraction = deltaTime / travelTime;

            // Prep "total collected" stats. 
            double totalSoftValueCollected = 0d;
            double totalHardValueCollected = 0d;
            double totalEventPointsCollected = 0d;

            // Update all collected. Move ones that finished the travel down into the dead list. 
            // This is effectively "uncollecting" them from the list and putting them back in 
            // the pools. 
            for (int i = m_CollectedCurrency.Count - 1; i >= 0; --i)
            {
                var c = m_CollectedCurrency[i];

                // Pick destination.
                var dest = (c.ctype == ECurrencyType.Soft || c.ctype == ECurrencyType.EventPoint) ? sCPoint : hCPoint; 
                c.UpdateDestination(travelFraction, dest);
                if (c.isDoneTravel)
                {
                    m_CollectedCurrency.RemoveAt(i);

                    switch (c.ctype)
                    {
                        case ECurrencyType.Soft:
                            m_SoftCurrencyPool.Enqueue(c);
                            totalSoftValueCollected += c.value; 
                            break;

                        case ECurrencyType.Hard:
                            m_HardCurrencyPool.Enqueue(c);
                            totalHardValueCollected += c.value; 
                            break;

                        case ECurrencyType.EventPoint:
                            m_EventPointPool.Enqueue(c);
                            totalEventPointsCollected += c.value; 
                            break;
                    }

                    // The coin is queued before DeinitSpawn, so it is back in the pool only after
                    // being reset this frame.
                    c.DeinitSpawn();
                }
            }

            // Do collection callback. 
            if (collectionEnd != null)
            {
                if (totalSoftValueCollected > 0.0d) collectionEnd(ECurrencyType.Soft, totalSoftValueCollected);
                if (totalHardValueCollected > 0.0d) collectionEnd(ECurrencyType.Hard, totalHardValueCollected);
                if (totalEventPointsCollected > 0.0d) collectionEnd(ECurrencyType.EventPoint, totalEventPointsCollected);
            }
        }

        /// <summary>
        /// Retrieves the screen-space collection point position from a specified GO. 
        /// GO must be a RectTransform. 
        /// </summary>
        private Vector2 GetCollectPointFromGo(GameObject target, Vector2 defaultPosition)
        {
            // If we have a target point to aim at, use that. Otherwise, aim at the 
            // default position.
            if (target != null)
            {
                var rt = target.GetComponent<RectTransform>();
                if (rt != null)
                {
                    Vector2 pos = rt.position;
                    Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(uiCamera, pos);
                    // The counter's UI world position is mapped through the screen into the world
                    // of the camera the coins render in, so they fly to where the counter appears.
                    return cameraRenderedAgainst.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0.0f));
                }
            }

            // A missing target or a missing RectTransform makes coins fly to the world origin.
            return defaultPosition;
        }

        /// <summary>
        /// Only indices 0 to 2 are valid; any other value returns the origin.
        /// </summary>
        public Vector2 GetConsumableDestination(int index)
        {
            switch (index)
            {
                case 0:
                    return GetCollectPointFromGo(consummableCollectionTarget0, Vector2.zero);
                case 1:
                    return GetCollectPointFromGo(consummableCollectionTarget1, Vector2.zero);
                case 2:
                    return GetCollectPointFromGo(consummableCollectionTarget2, Vector2.zero);
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Creates a currency object. 
        /// </summary>
        private CurrencyCollectable CreateCurrency(ECurrencyType ctype)
        {
            CurrencyCollectable result; 

            switch (ctype)
            {
            case ECurrencyType.Soft:
                result = Instantiate(softCurrencyPrefab);
                break;

            case ECurrencyType.Hard:
                result = Instantiate(hardCurrencyPrefab);
                break; 

            case ECurrencyType.EventPoint:
                result = Instantiate(eventPointPrefab);
                break;

            default:
                throw new System.Exception("Unknown currency type.");
            }

            result.gameObject.SetActive(false);
            // false keeps the local transform, so the prefab's local values are kept under
            // spawnPoint.
            result.transform.SetParent(spawnPoint, false);
            result.ctype = ctype;
            return result;
        }

        /// <summary>
        /// Creates a new currency object. If already gathered earlier, pulls it from the pool and reuses it. 
        /// </summary>
        public void SpawnCurrency(
            ECurrencyType ctype,
            double value,
            double touchMultiplier)
        {
            // Pool reference. 
            Queue<CurrencyCollectable> pool;

            switch (ctype)
            {
            case ECurrencyType.Hard:
                pool = m_HardCurrencyPool;
                break;

            case ECurrencyType.Soft:
                pool = m_SoftCurrencyPool;
                break; 

            case ECurrencyType.EventPoint:
                pool = m_EventPointPool;
                break;

            default:
                throw new System.Exception("Unknown currency type.");
            }

            // Pick existing or create new, set up.
            var result = (pool.Count > 0) ? pool.Dequeue() : CreateCurrency(ctype);
            result.value = value;
            result.touchMultiplier = touchMultiplier; 
            result.transform.localPosition = Vector3.zero;
            result.transform.localRotation = Quaternion.identity;

            // Random forces in both x and y.
            var forces = new Vector2(UnityEngine.Random.Range(minForces.x, maxForces.x), UnityEngine.Random.Range(minForces.y, maxForces.y));

            // The timer is set to autoCollectTime, so a coin collects itself when no tap comes
            // first.
            result.InitSpawn(autoCollectTime, forces);

            // Add to active list. 
            m_ActiveCurrency.Add(result);
        }

        /// <summary>
        /// Spawns a consumable. Consumables are UI-type objects, they do not get animated in, they do not get pooled. The view
        /// gets destroyed after collection. 
        /// </summary>
        public void SpawnConsumable(Sprite icon, OnCollectConsumableStart onCollectStart)
        {
            var consumableView = Instantiate(consumablePrefab);
            if (consumableView != null)
            {
                consumableView.Init(onCollectStart, icon);
            }
        }

        /// <summary>
        /// Cancels all currently active soft payout currencies
        /// </summary>
        public void CleanupSoftCurrency()
        {
            for (var i = m_ActiveCurrency.Count - 1; i >= 0; i--)
            {
                var c = m_ActiveCurrency[i];

                if (c.ctype == ECurrencyType.Soft)
                {
                    m_ActiveCurrency.RemoveAt(i);
                    m_SoftCurrencyPool.Enqueue(c);

                    c.DeinitSpawn();
                }
            }

            for (var i = m_CollectedCurrency.Count - 1; i >= 0; i--)
            {
                var c = m_CollectedCurrency[i];

                if (c.ctype == ECurrencyType.Soft)
                {
                    m_CollectedCurrency.RemoveAt(i);
                    m_SoftCurrencyPool.Enqueue(c);

                    c.DeinitSpawn();
                }
            }
        }

        /// <summary>
        /// The number of soft currency instances to pre-instance.
        /// </summary>
        public int softCurrencyPoolSize = 200;

        /// <summary>
        /// The number of hard currency instances to pre-instance.
        /// </summary>
        public int hardCurrencyPoolSize = 10;

        /// <summary>
        /// The number of event point instances to pre-instance.
        /// </summary>
        public int eventPointPoolSize = 10;

        // Refs.
        public ConsumableCollectable consumablePrefab;

        public OnCollectCurrency collectionStart;
        public OnCollectCurrency collectionEnd;

        public CurrencyCollectable softCurrencyPrefab;
        public CurrencyCollectable hardCurrencyPrefab;
        public CurrencyCollectable eventPointPrefab; 

        /// <summary>
        /// Travel time in seconds. 
        /// </summary>
        public float travelTime;

        /// <summary>
        /// Auto-collection time in seconds.
        /// </summary>
        public float autoCollectTime;

        /// <summary>
        /// Local-space spawn point. At this location, all currency will spawn. 
        /// </summary>
        public Transform spawnPoint;

        /// <summary>
        /// Camera currency is spawned in. 
        /// </summary>
        public Camera cameraRenderedAgainst;

        /// <summary>
        /// UI camera. 
        /// </summary>
        public Camera uiCamera;

        // GO names. 
        public string scCollectionPointTag = "SCCollectionPoint";
        public string hcCollectionPointTag = "HCurrencyCP";
        public string consummableCP0Tag = "ConsummableSlot1";
        public string consummableCP1Tag = "ConsummableSlot2";
        public string consummableCP2Tag = "ConsummableSlot3"; 

        // GO's. 
        private GameObject softCurrencyCollectionTarget;
        private GameObject hardCurrencyCollectionTarget;
        private GameObject consummableCollectionTarget0;
        private GameObject consummableCollectionTarget1;
        private GameObject consummableCollectionTarget2; 

        // String particle manager
        public StringParticleManager m_StringParticleManager;
    
        private Queue<CurrencyCollectable> m_SoftCurrencyPool;
        private Queue<CurrencyCollectable> m_HardCurrencyPool;
        private Queue<CurrencyCollectable> m_EventPointPool;

        private List<CurrencyCollectable> m_ActiveCurrency;
        private List<CurrencyCollectable> m_CollectedCurrency;
    }
}
