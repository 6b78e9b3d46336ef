using System;
using UnityEngine;

namespace Gameplay.Views
{
    /// <summary>
    /// A pooled coin driven by CollectableManagerView: it pops out with the force it spawned with,
    /// waits until tapped or until its timer runs out, then flies to its counter.
    /// </summary>
    public class CurrencyCollectable : MonoBehaviour
    {
        /// <summary>
        /// Optional; a tap on it collects the coin at once and multiplies its value.
        /// </summary>
        public Gameplay.TouchTrigger touchTrigger;
        /// <summary>
        /// How fast the spawn force fades, per second.
        /// </summary>
        public float drag = 2f;

        [NonSerialized]
        public ECurrencyType ctype;
        [NonSerialized]
        public double value;
        [NonSerialized]
        public double touchMultiplier = 1d;

        private float m_Timer;
        private Vector2 m_Velocity;
        private Vector2 m_TravelStart;
        private float m_TravelProgress;

        public bool touched { get; private set; }
        public bool isCollected { get; private set; }
        public bool isDoneTravel { get; private set; }

        /// <summary>
        /// The amount shown by the string particle fired when the coin is collected.
        /// </summary>
        public string particleString
        {
            get { return "+" + NumberStringGenerator.GetString(value); }
        }

        public void InitSpawn(float autoCollectTime, Vector2 forces)
        {
            m_Timer = autoCollectTime;
            m_Velocity = forces;
            touched = false;
            isCollected = false;
            isDoneTravel = false;
            if (touchTrigger != null)
            {
                touchTrigger.Init(OnTouched);
            }
            gameObject.SetActive(true);
        }

        public void UpdateTimer(float deltaTime)
        {
            if (isCollected)
            {
                return;
            }

            transform.localPosition += (Vector3)(m_Velocity * deltaTime);
            m_Velocity = m_Velocity * Mathf.Max(0f, 1f - drag * deltaTime);

            m_Timer -= deltaTime;
            if (m_Timer <= 0f)
            {
                Collect();
            }
        }

        /// <summary>
        /// travelFraction is the share of the whole flight covered this frame; the coin arrives
        /// once the shares add up to 1.
        /// </summary>
        public void UpdateDestination(float travelFraction, Vector2 destination)
        {
            m_TravelProgress += travelFraction;
            float t = Mathf.Clamp01(m_TravelProgress);
            transform.position = m_TravelStart * (1f - t) + destination * t;
            isDoneTravel = m_TravelProgress >= 1f;
        }

        public void DeinitSpawn()
        {
            gameObject.SetActive(false);
        }

        private void OnTouched()
        {
            if (isCollected)
            {
                return;
            }

            touched = true;
            value *= touchMultiplier;
            Collect();
        }

        private void Collect()
        {
            isCollected = true;
            m_TravelStart = transform.position;
            m_TravelProgress = 0f;
        }
    }
}
