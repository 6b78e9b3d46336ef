using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// A stage cannon that fires while its skill runs: an instant cannon fires for
    /// instantFireDuration, any other keeps firing as long as its skill reports a running timer.
    /// </summary>
    public class CannonView : MonoBehaviour
    {
        /// <summary>
        /// The stage part (perk) that must be bought before this cannon fires.
        /// </summary>
        public int stagePartNeeded;
        public bool isInstant;
        public float instantFireDuration = 1f;
        /// <summary>
        /// How long one report of a running skill keeps the cannon firing.
        /// </summary>
        public float firingHoldTime = 0.1f;
        public GameObject firingEffect;

        private float m_TimeRemaining;

        public void SetCannon(bool firing)
        {
            firingEffect.SetActive(firing);
            if (!firing)
            {
                m_TimeRemaining = 0f;
            }
        }

        public void SetTimer(float seconds)
        {
            m_TimeRemaining = seconds;
        }

        public void CannonIsFiring()
        {
            m_TimeRemaining = Mathf.Max(m_TimeRemaining, firingHoldTime);
        }

        void Update()
        {
            if (m_TimeRemaining > 0f)
            {
                m_TimeRemaining -= Time.deltaTime;
                if (m_TimeRemaining <= 0f)
                {
                    SetCannon(false);
                }
            }
        }
    }
}
