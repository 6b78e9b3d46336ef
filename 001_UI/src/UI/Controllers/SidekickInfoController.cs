/*
 * Shows a sidekick's info panel when SideKickInfoModel raises its show event with an id. It fills
 * one reused ViewData from that sidekick's model and passes it to SidekickInfoView. Both the close
 * button and the model's close event hide the panel.
 */
using System.Collections.Generic;
using Extensions;
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    public class SidekickInfoController
    {
        SidekickInfoView m_MainView;
        SidekickInfoView.ViewData m_ViewData;

        DataContainer m_DataContainer;

        //Shortcuts to models
        SidekickMenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }
        SideKickInfoModel m_SidekickInfoModel { get { return m_DataContainer.sideKickInfoModel; } }
        List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }

        public SidekickInfoController(DataContainer dataContainer, SidekickInfoView hiView)
        {
            m_DataContainer = dataContainer;

            m_DataContainer.sideKickInfoModel.onShowSideKickInfoEvent += ShowView;

            m_MainView = hiView;
            // Created once and refilled on each show; the ability list is allocated here so that
            // UpdateView can clear and refill it.
            m_ViewData = new SidekickInfoView.ViewData { };
            m_ViewData.sidekickAbilityViewDataList = new List<SidekickSkillView.ViewData>();

            m_MainView.closeViewBtn.onClick.AddListener(HideView);
            m_SidekickInfoModel.onCloseMenu += HideView;
        }

        void ShowView(int sidekickID)
        {
            m_MainView.gameObject.SetActive(true);

            UpdateView(sidekickID);
        }

        void HideView()
        {
            m_MainView.gameObject.SetActive(false);
        }

        void UpdateView(int sidekickID)
        {
            // The id indexes sidekickModelList directly, so it must be a valid index into that
            // list.
            SidekickModel sidekickModel = m_SidekickModelList[sidekickID];

            m_ViewData.sidekickName = sidekickModel.heroName;
            m_ViewData.instrumentName = sidekickModel.instrumentName;
            m_ViewData.level = NumberStringGenerator.GetString(sidekickModel.level);
            m_ViewData.damage = NumberStringGenerator.GetString(sidekickModel.totalDps);
            m_ViewData.damagePercentage = NumberStringGenerator.GetString(sidekickModel.dpsPercentage);

            m_ViewData.sidekickImage = sidekickModel.sidekickData.infoGraphic;

            // Cleared before refilling so skills from the previously shown sidekick do not remain;
            // one entry is then added per skill, in the model's order.
            m_ViewData.sidekickAbilityViewDataList.Clear();
            m_ViewData.infoText = sidekickModel.sidekickData.heroInfo;

            for (int i = 0; i < sidekickModel.skillList.Count; i++)
            {
                m_ViewData.sidekickAbilityViewDataList.Add(sidekickModel.skillList[i].ModelToView());
            }

            m_MainView.UpdateView(m_ViewData);
        }
    }
}
