/*
 * Base class for popups that open and close through a PopupNavigationController, which is either
 * passed in by init or found among the parents. The open flag stops a second open or close from
 * reaching the controller.
 */
using UnityEngine;
using UI.Controllers;
using System;

namespace UI.Views 
{
	public class PopupBaseView : MonoBehaviour
	{
		private PopupNavigationController m_PopupController;
		
		[NonSerialized]
		private bool m_IsOpen;
		public bool isOpen { get { return m_IsOpen; } }
		
		public void init(PopupNavigationController popupControl)
		{
			m_PopupController = popupControl;
		}
		
		public void OpenPopup()
		{
			if( false == m_IsOpen )
			{
				// Without an earlier init call, the first open searches this object's parents for
				// the controller and keeps it for later calls.
				if( null == m_PopupController )
				{
					m_PopupController = GetComponentInParent<PopupNavigationController>();
				}
				
				
				m_IsOpen = true;
				m_PopupController.OpenPopup( this );
			}
		}
		
		public void ClosePopup()
		{
			// Close needs no null check because the flag is only true after OpenPopup has found a
			// controller.
			if( m_IsOpen )
			{
				m_PopupController.ClosePopup(this);
				m_IsOpen = false;
			}
		}
		
		void Update()
		{
			// Escape goes through the same guard as ClosePopup, so it only closes an open popup.
			if( Input.GetKeyDown(KeyCode.Escape) )
			{
				if( m_IsOpen )
				{
					m_PopupController.ClosePopup(this);
					m_IsOpen = false;
				}
			}
		}
	}
}
