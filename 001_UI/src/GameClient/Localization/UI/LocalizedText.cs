using HfxLocalization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.Localization.UI
{
    /// <summary>
    /// A Text that shows its template with every "$[id]" expanded from the loaded string table, as
    /// HfxLocalization.UI.UiTextLocalizer does for a Text beside it. The template is expanded again
    /// on enable, so a text set before the table loaded catches up; with no template set, the text
    /// is left as it is.
    /// </summary>
    public class LocalizedText : Text
    {
        [SerializeField]
        [Multiline]
        private string m_TemplateText;

        public void SetTemplateText(string templateText)
        {
            m_TemplateText = templateText;
            UpdateText();
        }

        private void OnEnable()
        {
            if (m_TemplateText != null)
            {
                UpdateText();
            }
        }

        private void UpdateText()
        {
            text = TextLocalizationHelper.ExpandLocPlaceholders(m_TemplateText ?? string.Empty);
        }
    }
}
