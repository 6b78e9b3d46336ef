/*
 * Unity component that expands "$[id]" placeholders in its template. With a UiTextArgumentReplacer
 * on the same object, the result becomes that component's template and argument substitution runs
 * after it, so table strings may hold "%[n]". Otherwise the result goes straight to the sibling
 * Text.
 */
using UnityEngine;
using UnityEngine.UI;
using HfxLocalization.UI;


namespace HfxLocalization.UI
{
	[ExecuteInEditMode]
	public class UiTextLocalizer : MonoBehaviour
	{
		public UiTextLocalizer()
		{
		}
		
		
		#region Unity engine messages

		private void OnEnable()
		{
			UpdateTarget();
		}
		
		
		private void OnValidate()
		{
			UpdateTarget();
		}
		#endregion
		
				
		public string templateText
		{
			get { return m_TemplateText ?? string.Empty; }
			set { m_TemplateText = value; }
		}
		

		public void UpdateTarget()
		{
			UiTextArgumentReplacer argReplacer = GetComponent<UiTextArgumentReplacer>();
			if(argReplacer)
			{
				argReplacer.templateText = TextLocalizationHelper.ExpandLocPlaceholders(templateText);
				argReplacer.UpdateTarget();
			}
			else
			{
				Text textView = GetComponent<Text>();
				if(textView)
				{
					textView.text = TextLocalizationHelper.ExpandLocPlaceholders(templateText);
				}
			}
		}
		
		
		[SerializeField] [Multiline] private string m_TemplateText;
	}
}
