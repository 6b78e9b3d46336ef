/*
 * Draws the buildInfo text in white at the lower-right corner of the screen on every GUI pass.
 */
using UnityEngine;

namespace ObdeNix
{
    public class BuildInfoDisplay : MonoBehaviour
    {
        public string buildInfo;

        GUIStyle m_BuildInfoStyle;

        void Start()
        {
            m_BuildInfoStyle = new GUIStyle();
            m_BuildInfoStyle.normal.textColor = Color.white;
            m_BuildInfoStyle.alignment = TextAnchor.LowerRight;
        }

        void OnGUI()
        {
            // The label covers the whole screen, so LowerRight alignment puts the text in the
            // corner.
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), buildInfo, m_BuildInfoStyle);
        }
    }
}
