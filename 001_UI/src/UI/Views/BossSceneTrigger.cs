/*
 * Forwards calls to a BossSceneView and reads its reverseSequence flag: in reverse it shows the
 * full scene and, on hide, ends the sequence as a boss exit; forward it hides the full scene and
 * hide does nothing.
 */
using UnityEngine;

namespace UI.Views
{
    public class BossSceneTrigger : MonoBehaviour
    {
        public BossSceneView m_MainView;
    
        public void TriggerAnimation(BossSceneView.EBossSceenSequence sequence)
        {
            m_MainView.StartSequence(sequence);
        }
    
        public void SwapFullScene()
        {
            if(m_MainView.reverseSequence){
                m_MainView.ShowFullSceneGameObjects();
            }else{
                m_MainView.HideFullSceneGameObjects();
            }
        }
    
        public void HideBossScene()
        {
            if(m_MainView.reverseSequence){
                m_MainView.EndSequence(true);
            }
        }
    }
}
