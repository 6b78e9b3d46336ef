/*
 * Scrolls a fixed set of text lines upward to show a credits file of any length. Each line that
 * passes threshHoldHeight is moved below the previously recycled line and given the next text
 * line, wrapping to the start of the file. OnEnable loads the file and records each line's start
 * height, and OnDisable puts the lines back there.
 */
using UnityEngine;
using GameClient.Localization;
using GameClient.Localization.UI;

namespace UI.Views
{
    public class CreditsView : PopupBaseView
    {
        public LocalizedText[]  creditLines;
        public float            scrollSpeed;
        /// <summary>
        /// Local y above which a line is recycled to the bottom.
        /// </summary>
        public float            threshHoldHeight;
        public float            creditSpacing;
        public string           creditsFile;
        
        /// <summary>
        /// Index of the line expected to cross the threshold next; lines are recycled in array
        /// order.
        /// </summary>
        private int             m_CurrentViewLine;
        private int             m_CurrentDataLine;
        private string[]        m_CreditsArray;
        private float[]         m_CreditStartHeights;
        private float           m_StartHeight;
        

        private void Update()
        {
            // Scroll credits
            for ( int i = 0; i < creditLines.Length; ++i )
            {
                RectTransform lineTransform = creditLines[i].rectTransform;
                lineTransform.localPosition += new Vector3(0, scrollSpeed * Time.deltaTime, 0);
            }

            if ( creditLines[m_CurrentViewLine].rectTransform.localPosition.y > threshHoldHeight )
            {
                // Rposition Credit
                m_StartHeight = creditLines[PreviousViewLine()].rectTransform.localPosition.y - creditSpacing;
                creditLines[m_CurrentViewLine].rectTransform.localPosition = new Vector3(0, m_StartHeight, 0);

                creditLines[m_CurrentViewLine].SetTemplateText(NextDataLine());

                m_CurrentViewLine++;
                if ( m_CurrentViewLine >= creditLines.Length )
                {
                    m_CurrentViewLine = 0;
                }
            }
        }

        private void OnEnable()
        {
            var file            = Resources.Load(creditsFile) as TextAsset;
            // The file is split on newline characters only, and each element becomes one displayed
            // line.
            m_CreditsArray      = file.text.Split('\n');
            m_CurrentViewLine   = 0;
            m_CurrentDataLine   = -1;

            m_CreditStartHeights = new float[creditLines.Length];

            for ( int i = 0; i < creditLines.Length; ++i )
            {
                // NextDataLine increments before reading, so starting from -1 the first line shown
                // is index 0.
                creditLines[i].SetTemplateText(NextDataLine());
                // These heights let OnDisable restore the layout for the next enable.
                m_CreditStartHeights[i] = creditLines[i].rectTransform.localPosition.y;
            }
        }

        public void OnDisable()
        {
            // Need to reset the start positions when disabling.
            for ( int i = 0; i < creditLines.Length; ++i )
            {
                creditLines[i].rectTransform.localPosition = new Vector3( 0, m_CreditStartHeights[i], 0);
            }
            m_CreditsArray = null;
        }

        private string NextDataLine()
        {
            // Wraps to index 0 after the last line, so the credits repeat without end.
            m_CurrentDataLine++;

            // Returning to the start
            if ( m_CurrentDataLine >= m_CreditsArray.Length )
            {
                m_CurrentDataLine = 0;
            }

            return m_CreditsArray[m_CurrentDataLine];
        }

        /// <summary>
        /// Returns the line recycled just before the current one, wrapping from 0 to the last
        /// index.
        /// </summary>
        private int PreviousViewLine()
        {
            if ( m_CurrentViewLine == 0 )
            {
                return creditLines.Length - 1;
            }
            else
            {
                return m_CurrentViewLine - 1;
            }
        }

    }
}
