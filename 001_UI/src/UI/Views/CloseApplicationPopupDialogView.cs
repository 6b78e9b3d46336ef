/*
 * Opens or closes a popup by toggling its object active, and exposes its OK button as a field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class CloseApplicationPopupDialogView : MonoBehaviour
	{
		public Button okButton;

		public void OpenPopup ()
		{
			this.gameObject.SetActive (true);
		}

		public void ClosePopup ()
		{
			this.gameObject.SetActive (false);
		}
	}
}
