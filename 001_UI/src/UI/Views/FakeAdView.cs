/*
 * Shows a placeholder ad for five seconds with a countdown, then hides it and invokes
 * onAdfinished.
 */
using System.Collections;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class FakeAdView  : MonoBehaviour {
		public delegate void Callback();

		[SerializeField]
		private Text adTimerText;

		public Callback onAdfinished;

		private void HideFakeAd(){
			this.gameObject.SetActive(false);

			if(onAdfinished != null){
				onAdfinished();
			}
		}

		public void ShowFakeAd(){
			// The object is activated before the coroutine starts, because Unity cannot start a
			// coroutine on an inactive object.
			this.gameObject.SetActive(true);

			StartCoroutine(UpdateAd());
		}

		private IEnumerator UpdateAd(){
			float timer = 5;
			// The timer drops by each frame's time, so the last value shown is just above zero,
			// such as "0.01".
			while( timer > 0){
				adTimerText.text = timer.ToString("n2");
				timer -= Time.deltaTime;
				yield return null;
			}

			HideFakeAd();
		}
	}
}
