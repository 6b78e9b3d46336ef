/*
 * Shows the daily dungeon button's state and countdown. Each frame it polls the assigned callback,
 * writes the time as hh:mm:ss unless the state is Disabled, and passes the state as an integer to
 * the Animator.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	[RequireComponent(typeof(Animator))]
	public class DailyDungeonView : MonoBehaviour
	{
		/// <summary>
		/// The enum's order matters because its ordinal is sent to the Animator: Disabled 0,
		/// Avalible 1, Active 2, Complete 3.
		/// </summary>
		public enum EState
		{
			Disabled,
			Avalible,
			Active,
			Complete
		}

		public struct StateData
		{
			public EState		dstate;
			public System.TimeSpan		etime;
		}

		public delegate StateData StateCallback();

		public Button					startDungeonButton;
		public LocalizedText			buttonText;
		public Text						timerText;

		public string					leaveString;
		public string					startString;
		public string					resumeString;

		private Animator				m_DailyAnimator			= null;
		public DailyDungeonStartPopup	popup;
		/// <summary>
		/// While this is null, Update does nothing and the timer and animator keep their last
		/// values.
		/// </summary>
		public StateCallback			stateCheck				= null;


		private void Awake()
		{
			m_DailyAnimator = GetComponent<Animator>();
		}
		
		public void Update()
		{
			if( this.stateCheck != null)
			{
				StateData data = this.stateCheck();

				if(data.dstate != EState.Disabled)
				{
					// Only the Hours, Minutes and Seconds components are used, so a span of 1 day
					// 2:03:04 shows "02:03:04".
					timerText.text = string.Format("{0:00}:{1:00}:{2:00}", data.etime.Hours, data.etime.Minutes, data.etime.Seconds);
				}
				m_DailyAnimator.SetInteger("State", (int)data.dstate);
			}
		}
	}
}
