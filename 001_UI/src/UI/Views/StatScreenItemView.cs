/*
 * One stat screen row, whose label and value are each passed straight to their LocalizedText as
 * template text.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views
{
    public class StatScreenItemView : MonoBehaviour
    {
        public LocalizedText m_Label;
        public LocalizedText m_Field;

        public void SetLabel(string label)
        {
            m_Label.SetTemplateText(label);
        }

        public void SetValue(string value)
        {
            m_Field.SetTemplateText(value);
        }
    }
}
