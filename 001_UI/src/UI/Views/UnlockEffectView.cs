using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// The burst played over a button when something new unlocks: each reset shows the effect
    /// object from the start for effectDuration seconds.
    /// </summary>
    public class UnlockEffectView : MonoBehaviour
    {
        public GameObject effectObject;
        public float effectDuration = 1f;

        private float m_TimeRemaining;

        public void ResetEffect()
        {
            m_TimeRemaining = effectDuration;
            effectObject.SetActive(true);
        }

        void Update()
        {
            if (m_TimeRemaining > 0f)
            {
                m_TimeRemaining -= Time.deltaTime;
                if (m_TimeRemaining <= 0f)
                {
                    effectObject.SetActive(false);
                }
            }
        }
    }
}
