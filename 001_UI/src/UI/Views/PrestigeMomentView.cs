using System;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The full-screen encore moment. Once it covers the screen it calls prestigeScreenActive, which
    /// does the rewind behind it and fills in the figures it then shows until continue is pressed.
    /// </summary>
    public class PrestigeMomentView : MonoBehaviour
    {
        public class ViewData
        {
            public int prestigePointsGained;
            public int totalPrestigePoints;
            /// <summary>
            /// The gold bonus all fans give, e.g. 0.5 for 50%.
            /// </summary>
            public double newGoldBonus;
        }

        [NonSerialized]
        public Action<ViewData> prestigeScreenActive;

        /// <summary>
        /// Seconds from Activate until the screen is covered and the rewind runs.
        /// </summary>
        public float rewindDelay = 1f;
        public LocalizedText pointsGainedText;
        public LocalizedText totalPointsText;
        public LocalizedText goldBonusText;
        public GameObject resultsRoot;
        public Button continueButton;

        private float m_Elapsed;
        private bool m_RewindDone;

        void Start()
        {
            continueButton.onClick.AddListener(() => gameObject.SetActive(false));
        }

        public void Activate()
        {
            m_Elapsed = 0f;
            m_RewindDone = false;
            resultsRoot.SetActive(false);
            gameObject.SetActive(true);
        }

        void Update()
        {
            if (m_RewindDone)
            {
                return;
            }

            m_Elapsed += Time.deltaTime;
            if (m_Elapsed >= rewindDelay)
            {
                m_RewindDone = true;
                ViewData data = new ViewData();
                if (prestigeScreenActive != null)
                {
                    prestigeScreenActive(data);
                }

                pointsGainedText.SetTemplateText("+" + NumberStringGenerator.GetString(data.prestigePointsGained));
                totalPointsText.SetTemplateText(NumberStringGenerator.GetString(data.totalPrestigePoints));
                goldBonusText.SetTemplateText("+" + NumberStringGenerator.GetString(100.0 * data.newGoldBonus) + "%");
                resultsRoot.SetActive(true);
            }
        }
    }
}
