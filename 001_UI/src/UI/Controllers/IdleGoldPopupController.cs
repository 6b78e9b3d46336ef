/*
 * Credits gold earned while idle, on construction and on each later ShowViewIfNeeded call. If idle
 * time exceeds the view's threshold, it sends the gold-awarded event; otherwise it shows the popup
 * and adds the gold itself.
 */
using UI.Views;

namespace UI.Controllers
{
	public class IdleGoldPopupController
	{
		private IdleGoldPopupView m_MainView;
		private DataContainer m_DataContainer;
		private double m_GoldEarned;

		private Models.IdleFarmModel m_IdleFarmModel {
	        get { return m_DataContainer.idleFarmModel; }
	    }
	    private System.Collections.Generic.List<UI.Models.SkillModel> m_SkillModelList
	    {
	        get { return m_DataContainer.skillModelList; }
	    }
	  
		public IdleGoldPopupController (DataContainer dataContainer, IdleGoldPopupView view)
		{
			m_MainView = view;
			m_DataContainer = dataContainer;

			ShowViewIfNeeded();
		}

		public void ShowViewIfNeeded()
		{ 
			m_IdleFarmModel.ComputeIdleCurrencyCollected();
			m_GoldEarned = m_IdleFarmModel.IdleCurrencyAccumulated;

			// Flooring skips amounts under one; for example, 0.8 gold does nothing.
			if (System.Math.Floor(m_GoldEarned) > 0)
			{
				if (m_IdleFarmModel.timeSpentIdle > m_MainView.popupIdleThreshold)
				{
					m_IdleFarmModel.SendGoldAwardedEvent();				
				}
				else
				{
					m_MainView.ShowPopup(m_GoldEarned);
	                m_DataContainer.currencyModel.AddSoftCurrency(m_GoldEarned);
	            }
			}
		}
	}
}
