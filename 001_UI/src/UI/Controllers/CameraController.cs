/*
 * Widens the orthographic camera as sidekicks are bought. Each purchase looks up the camera size
 * for that sidekick's cameraPosition and keeps the larger of that size and the current one, so the
 * view never zooms back in.
 */
using UI.Models;
using UI.Views;
using UnityEngine;
using System.Collections.Generic;
using Data;

namespace UI.Controllers
{
    public class CameraController
    {
        private Camera m_MainCamera;
        /// <summary>
        /// The size before any purchase; a purchase whose size is smaller leaves it at 2.5.
        /// </summary>
        float currentSize = 2.5f;

        private DataContainer m_DataContainer;        

        public CameraController(Camera main, DataContainer dataContainer)
        {
            m_MainCamera = main;
            m_DataContainer = dataContainer;
            m_HeroModelList.ForEach(x => x.onSidekickPurchasedCB += OnHeroPurchased);
        }

        List<SidekickModel> m_HeroModelList
        {
            get { return m_DataContainer.sidekickModelList; }
        }

        List<SidekickData> m_HeroDataList
        {
            get
            {
                return m_DataContainer.sidekickDataList;
            }
        }

        CameraData cameraData
        {
            get { return m_DataContainer.cameraData; }
        }

        public void OnHeroPurchased(int index)
        {
            // Uses the event's index for sidekickDataList as well, so the data list must be in the
            // same order as the model list.
            float newSize = cameraData.GetCameraSize(m_HeroDataList[index].cameraPosition);
            currentSize = (newSize > currentSize) ? newSize : currentSize;
            m_MainCamera.orthographicSize = currentSize;
        }
    }
}
