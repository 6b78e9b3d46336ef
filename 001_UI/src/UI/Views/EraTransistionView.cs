/*
 * Shows an era-change screen for a set time and then reports that it is finished. Init stores the
 * completion callback, and each time the object is enabled a coroutine waits secondsToShow and
 * then calls it if one is stored.
 */
using System.Collections;
using System.Collections.Generic;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class EraTransistionView : MonoBehaviour
	{
		public delegate void Callback();

		public LocalizedText       	eraText;
		public Image				transportationImage;
		public float				secondsToShow			= 10.0f;
		private Callback			m_OnTransistionDone 	= null;
		public List<Data.PerkData>  transportationChangingPerks;
		public List<Sprite>  		transportationSprites;

		public void Init(Callback OnTransistionDone)
		{
			bool error = false;

			// If eraText is not assigned, the callback is not stored, so the timed wait ends
			// without notifying anyone.
			if(null == eraText)
				error = true;

			if (error)
				return;

			m_OnTransistionDone = OnTransistionDone;
		}

		IEnumerator ShowTransistion()
		{
			yield return new WaitForSeconds(secondsToShow);

			if(m_OnTransistionDone != null)
			{
				m_OnTransistionDone();
			}
		}

		public void UpdateEraText(string eraTextToDisplay)
		{
			eraText.SetTemplateText (eraTextToDisplay);
		}

		void OnEnable()
		{
			// This runs on every enable, so each time the screen is shown it starts a new wait of
			// secondsToShow.
			StartCoroutine (ShowTransistion ());
		}

		void OnDisable(){
		}
	}
}
