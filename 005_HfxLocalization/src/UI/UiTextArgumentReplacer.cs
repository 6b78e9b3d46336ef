/*
 * Unity component that sets the sibling Text to its template after "%[n]" argument substitution.
 * It reruns on enable and on inspector edits, in edit mode too.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HfxLocalization.UI;


namespace HfxLocalization.UI
{
	[ExecuteInEditMode]
	public class UiTextArgumentReplacer : MonoBehaviour
	{
		public UiTextArgumentReplacer()
		{
		}
		
		
		[SerializeField] [Multiline] private string m_TemplateText;
		[SerializeField] private string[] m_Arguments;
		
		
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
		
		
		public int argumentCount { get { return m_Arguments == null ? 0 : m_Arguments.Length; } }
		
		
		public string templateText
		{
			get { return m_TemplateText ?? string.Empty; }
			set { m_TemplateText = value; }
		}
		
		
		public string GetArgument(int index)
		{
			return m_Arguments[index];
		}
		
		
		/// <summary>
		/// Grows the array to index + 1 when needed and keeps the old values; e.g. two arguments
		/// and index 4 give five slots, with slots 2 and 3 null, which expand to nothing.
		/// UpdateTarget is not called here.
		/// </summary>
		public void SetArgument(int index, string value)
		{
			if(m_Arguments == null || index >= m_Arguments.Length)
			{
				string[] oldArguments = m_Arguments;
				m_Arguments = new string[index + 1];
				if(oldArguments != null)
				{
					Array.Copy(oldArguments, m_Arguments, oldArguments.Length);
				}
			}
			m_Arguments[index] = value;
		}
		
		
		public void UpdateTarget()
		{
			Text text = GetComponent<Text>();
			if(text == null)
			{
				return;
			}
			
			text.text = TextLocalizationHelper.ExpandArgumentPlaceholders(templateText, m_Arguments);
		}
	}
}
