using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// The flames shown when a sidekick burns out: StartFX turns the effect object on and it goes
    /// off again once the given time has run.
    /// </summary>
    public class BurnoutFXTimer : MonoBehaviour
    {
        public GameObject fxObject;

        private float m_TimeRemaining;

        /// <summary>
        /// A call while the flames still burn restarts them with the new time.
        /// </summary>
        public void StartFX(float seconds)
        {
            m_TimeRemaining = seconds;
            fxObject.SetActive(true);
        }

        void Update()
        {
            if (m_TimeRemaining > 0f)
            {
                m_TimeRemaining -= Time.deltaTime;
                if (m_TimeRemaining <= 0f)
                {
                    fxObject.SetActive(false);
                }
            }
        }
    }
}
