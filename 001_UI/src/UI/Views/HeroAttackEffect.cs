using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// The hit effect on a tapped character: each reset shows the effect object from the start for
    /// effectDuration seconds.
    /// </summary>
    public class HeroAttackEffect : MonoBehaviour
    {
        public GameObject effectObject;
        public float effectDuration = 0.25f;

        private float m_TimeRemaining;

        public void ResetAttackEffect()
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
