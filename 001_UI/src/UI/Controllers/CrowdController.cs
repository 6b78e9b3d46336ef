using UI.Models;
using Gameplay.Views;

namespace UI.Controllers
{
    /// <summary>
    /// Shows as many fans in front of the stage as the crowd model counts, in the venue's tint.
    /// </summary>
    public class CrowdController
    {
        private CrowdView m_MainView;
        private DataContainer m_DataContainer;

        private CrowdModel m_CrowdModel { get { return m_DataContainer.crowdModel; } }

        public CrowdController(DataContainer dataContainer, CrowdView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

            m_CrowdModel.onCrowdSizeChanged += m_MainView.ShowCrowd;
            m_CrowdModel.onCrowdColorChanged += m_MainView.SetColor;
        }
    }
}
