/*
 * Gives the audio view two things from the models. The music loop to play is the index of the
 * highest purchased sidekick, or -1 if none is purchased. A strum plays on each enemy damage event
 * caused by the player.
 */
using UnityEngine;
using UI.Views;
using UI.Models;

namespace UI.Controllers
{
	public sealed class AudioController
	{		
		DataContainer m_DataContainer;
		AudioView m_AudioView;
		
		public AudioController(DataContainer dataContainer, AudioView view)
		{
			m_DataContainer = dataContainer;	
			m_AudioView = view;
			view.onNextLoopIndex += SelectLoopIndex;
			view.enabled = true;

			m_DataContainer.enemyModel.takeDamageEvent += TapEffect;
		}   

		int SelectLoopIndex()
		{
			var models = m_DataContainer.sidekickModelList;
			for(int i = models.Count -1; i >= 0; i--)
			{
				if(models[i].isPurchased)
				{
					return i;
				}
			}
			return -1;
		}

		void TapEffect(double dmg, bool isCrit, bool isPlayer)
		{
			if(isPlayer)
				m_AudioView.Strum();
		}
	}
}
