/*
 * Plays the rift's enter, exit and tap animations and the dizzy effect through Animator triggers.
 * Touch input is passed to a TouchTrigger callback set through Init.
 */
using UnityEngine;
using Gameplay;

namespace UI.Views {
	/// <summary>
	/// Rift view.
	/// </summary>
	public class RiftView : MonoBehaviour {
		public Animator riftAnimator;
		public Animator dizzyAnimator;
		public TouchTrigger onTriggerDelegate;

		public delegate void Callback();

		public void Init(TouchTrigger.Callback onClick)
		{
			onTriggerDelegate.Init(onClick);
		}

		public void ShowRift() {
			riftAnimator.SetTrigger( "OnEnter" );
		}
		
		public void HideRift() {
			riftAnimator.SetTrigger( "OnExit" );
		}
		
		public void RiftClicked() {
			riftAnimator.SetTrigger( "OnTap" );
		}

        public void StartDizzy()
        {
            // Animator triggers stay set until a transition uses them, so the opposite trigger is
            // cleared first. A StopDizzy still pending cannot then end a newly started dizzy
            // state.
            dizzyAnimator.ResetTrigger("StopDizzy");
            dizzyAnimator.SetTrigger("StartDizzy");
        }

        public void StopDizzy()
        {
            dizzyAnimator.ResetTrigger("StartDizzy");
            dizzyAnimator.SetTrigger("StopDizzy");
        }
	}
}
