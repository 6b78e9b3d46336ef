using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// The shot a sidekick fires at each attack: it flies from origin to target and hides on
    /// arrival. It only shows the attack; the damage is dealt by the sidekick's controller.
    /// </summary>
    public class SidekickProjectile : MonoBehaviour
    {
        public Transform origin;
        public Transform target;
        /// <summary>
        /// The longest flight in seconds; a faster attack rate shortens it so each shot lands
        /// before the next one starts.
        /// </summary>
        public float maxFlightTime = 0.5f;

        private float m_FlightTime;
        private float m_Elapsed;

        /// <summary>
        /// attackInterval is the time in seconds until the sidekick's next attack.
        /// </summary>
        public void ResetProjectile(double attackInterval)
        {
            m_FlightTime = Mathf.Min((float)attackInterval, maxFlightTime);
            m_Elapsed = 0f;
            transform.position = origin.position;
            gameObject.SetActive(true);
        }

        void Update()
        {
            m_Elapsed += Time.deltaTime;
            float t = m_FlightTime > 0f ? Mathf.Clamp01(m_Elapsed / m_FlightTime) : 1f;
            Vector2 from = origin.position;
            Vector2 to = target.position;
            transform.position = from * (1f - t) + to * t;

            if (t >= 1f)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
