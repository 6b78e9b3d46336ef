/*
 * Shows a dropped consumable's icon and collects it on a button tap or when a countdown runs out.
 * Collecting runs the start callback at most once and then destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.Views
{
    /// <summary>
    /// A dropped consumable: a tap on it, or autoCollectTime seconds passing, collects it; it then
    /// reports the collection and destroys itself.
    /// </summary>
    public class ConsumableCollectable : MonoBehaviour
    {
        public Image icon;
        public Button collectButton;
        public float autoCollectTime = 3f;

        private OnCollectConsumableStart m_OnCollectStart;
        private float m_TimeRemaining;
        private bool m_Collected;

        public void Init(OnCollectConsumableStart onCollectStart, Sprite iconSprite)
        {
            m_OnCollectStart = onCollectStart;
            icon.sprite = iconSprite;
            // Each Init restarts the countdown from autoCollectTime, so with the default of 3,
            // Update collects after about 3 seconds of frames.
            m_TimeRemaining = autoCollectTime;
            collectButton.onClick.AddListener(Collect);
        }

        void Update()
        {
            m_TimeRemaining -= Time.deltaTime;
            if (m_TimeRemaining <= 0f)
            {
                Collect();
            }
        }

        private void Collect()
        {
            // Both the tap and the timeout can call this, and Update keeps running until Destroy
            // takes effect at the end of the frame, so the flag keeps the callback to a single
            // run.
            if (m_Collected)
            {
                return;
            }

            m_Collected = true;
            if (m_OnCollectStart != null)
            {
                m_OnCollectStart();
            }
            Destroy(gameObject);
        }
    }
}
