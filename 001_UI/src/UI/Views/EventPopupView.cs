/*
 * A popup that closes itself when its event is clicked.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views{
	public class EventPopupView  : PopupBaseView {
		public void EventClicked(){
			this.ClosePopup();
		}
	}
}
