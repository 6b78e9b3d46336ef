using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// Flashes the SpriteRenderer beside it: the colour jumps to flashColor and fades back to the
    /// sprite's own colour over flashDuration seconds.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class TintFlash : MonoBehaviour
    {
        public Color flashColor = Color.white;
        public float flashDuration = 0.5f;

        private SpriteRenderer m_Renderer;
        private Color m_BaseColor;
        /// <summary>
        /// Infinite until the first flash, so Update leaves the colour alone.
        /// </summary>
        private float m_Timer = float.PositiveInfinity;

        /// <summary>
        /// The renderer and its colour are read on the first flash, since a hidden stage part may
        /// not have run Awake yet. A duration of 0 or less never flashes.
        /// </summary>
        public void ResetFlash()
        {
            if (m_Renderer == null)
            {
                m_Renderer = GetComponent<SpriteRenderer>();
                m_BaseColor = m_Renderer.color;
            }

            m_Timer = 0f;
        }

        void Update()
        {
            if (m_Timer < flashDuration)
            {
                m_Timer += Time.deltaTime;
                m_Renderer.color = Color.Lerp(flashColor, m_BaseColor, Mathf.Clamp01(m_Timer / flashDuration));
            }
        }
    }
}
