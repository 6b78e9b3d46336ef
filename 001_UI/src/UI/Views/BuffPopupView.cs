/*
 * Displays a popup with a title and message and plays its entry animation; hiding only deactivates
 * the object.
 */
using GameClient.Localization.UI;
using UnityEngine;

namespace UI.Views
{
	[RequireComponent(typeof(Animator))]
	public class BuffPopupView : MonoBehaviour
	{
		public LocalizedText abilityName; 
		public LocalizedText popupText;

		public void ShowPopup (string message, string title)
		{
			this.gameObject.SetActive(true);

			this.abilityName.SetTemplateText(title);
			this.popupText.SetTemplateText(message);

			// Normalized time 0 restarts "In" from the beginning, even if the popup is already
			// showing.
			this.GetComponent<Animator>().Play("In",-1,0);
		}

		public void HidePopup()
		{
			this.gameObject.SetActive(false);
		}
	}
}
