/*
 * Runs the era transition overlay. When the era transition model raises its trigger, the overlay
 * is shown with the new era name, and when the view reports the transition done, it is hidden
 * again. It also keeps a transportation image in step with a list of perks, choosing the sprite
 * for the first perk not yet unlocked. Nothing is wired when no view is passed in.
 */
using UnityEngine;
using System.Collections.Generic;
using UI.Models;
using UI.Views;
using Data;

namespace UI.Controllers
{
	public class EraTransistionController
	{
		private DataContainer m_DataContainer;
		private EraTransistionView m_EraTransistionView;
		private List<PerkModel> m_TransportationModelList;

		public EraTransistionController(DataContainer dataContainer, EraTransistionView eraTransView)
		{
			m_DataContainer = dataContainer;

			if(null != eraTransView)
			{
				m_EraTransistionView = eraTransView;
				eraTransView.Init(OnEraTransistionDone);
				m_EraTransitionModel.onTriggerEraTransition += SetNewEra;
				m_TransportationModelList = new List<PerkModel>();
				for(int i = 0; i < m_EraTransistionView.transportationChangingPerks.Count; ++i)
				{
					// Builds a list that runs in the same order as transportationChangingPerks, so
					// index i lines up with transportationSprites[i] in SetTransportation.
					m_TransportationModelList.Add(m_PerkModelList.Find(x => x.perkData == m_EraTransistionView.transportationChangingPerks[i]));
				}
				m_TransportationModelList.ForEach(x => x.onPerkUnlocked += (int id) => SetTransportation());
			}
		}

		private List<PerkModel> m_PerkModelList 			{ get { return m_DataContainer.perkModelList; } }
		private ProgressionModel m_ProgressionModel 		{ get { return m_DataContainer.progressionModel; } }
		private EraTransitionModel m_EraTransitionModel 	{ get { return m_DataContainer.eraTransitionModel; } }

		private void SetTransportation()
		{
			// Example: perk levels 1, 1, 0 select sprite 2; when every level is above 0, the last
			// sprite is used.
			for(int i = 0; i < m_TransportationModelList.Count; ++i)
			{
				if(m_TransportationModelList[i].level <= 0)
				{
					m_EraTransistionView.transportationImage.overrideSprite = m_EraTransistionView.transportationSprites[i];
					return;
				}
			}
			m_EraTransistionView.transportationImage.overrideSprite = m_EraTransistionView.transportationSprites[m_EraTransistionView.transportationSprites.Count - 1];		
		}

		private void SetNewEra(string eraName)
		{
			m_EraTransistionView.UpdateEraText(eraName);
			// Switching off and then on sends the overlay and its text through a disable and
			// enable even if they were already showing.
			m_EraTransistionView.gameObject.SetActive(false);
			m_EraTransistionView.eraText.gameObject.SetActive(false);
			m_EraTransistionView.gameObject.SetActive(true);
			m_EraTransistionView.eraText.gameObject.SetActive(true);
		}

		private void OnEraTransistionDone()
		{
			m_EraTransistionView.gameObject.SetActive(false);
			m_EraTransistionView.eraText.gameObject.SetActive(false);
		}
	}
}
