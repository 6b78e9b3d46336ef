/*
 * Plays a boss intro built from stage, boss, hero and flare animators, or runs it in reverse.
 * StartSequence with StageIntro stores the direction in reverseSequence, which later steps read:
 * forward, each step activates its object and the stage also plays its intro; reverse, each plays
 * its Outtro state and the flare is skipped. EndSequence deactivates all four, shows the full
 * scene again and, on a boss exit, invokes the gameplay view's leave-boss callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UI.Views;

namespace UI.Views
{
    public class BossSceneView : MonoBehaviour
    {
        public Animator stageAnimator;

        /// <summary>
        /// Not serialized, so it has to be assigned from code before BossIntro starts or
        /// EndSequence runs.
        /// </summary>
        [System.NonSerialized]
        public Animator bossAnimator;

        public Animator heroAnimator;
        public Animator flareAnimator;
    
        public GameObject fullSceneGameObjects;
    
        public GameplayView gameplayView;
    
        /// <summary>
        /// Only a StageIntro step changes this; the other steps use whatever the last StageIntro
        /// left.
        /// </summary>
        [System.NonSerialized]
        public bool reverseSequence = false;

        public void StartSequence(EBossSceenSequence sequence, bool reverse = false)
        {
            switch (sequence)
            {
                // StageIntro has to start each run, since it is the only step that sets the
                // direction.
                case EBossSceenSequence.StageIntro:
                    reverseSequence = reverse;
                    if(reverseSequence){
                        stageAnimator.Play("Outtro");
                    }else{
                        stageAnimator.gameObject.SetActive(true);
                        stageAnimator.Play("IntroAnimation");
                    }
                    break;
                    
                case EBossSceenSequence.BossIntro:
                    if(reverseSequence){
                        bossAnimator.Play("Outtro");
                    }else{
                        bossAnimator.gameObject.SetActive(true);
                    }
                    break;
                	
                case EBossSceenSequence.HeroIntro:
                    if(reverseSequence){
                        heroAnimator.Play("Outtro");
                    }else{
                        heroAnimator.gameObject.SetActive(true);
                    }
                    break;
                
                case EBossSceenSequence.BurstFlare:
                    if(!reverseSequence)
                        flareAnimator.gameObject.SetActive(true);
                    break;
            }
        }

        public void ShowFullSceneGameObjects()
        {
            fullSceneGameObjects.SetActive(true);
        }

        public void HideFullSceneGameObjects()
        {
            fullSceneGameObjects.SetActive(false);
        }

        public void EndSequence(bool wasLeaveBoss = false)
        {
            stageAnimator.gameObject.SetActive(false);
            bossAnimator.gameObject.SetActive(false);
            heroAnimator.gameObject.SetActive(false);
            flareAnimator.gameObject.SetActive(false);
            fullSceneGameObjects.SetActive(true);
            // The callback fires only when a boss exit is asked for and one is set; the objects
            // above are reset either way.
            if(wasLeaveBoss && gameplayView.triggerLeaveBoss != null)
                gameplayView.triggerLeaveBoss.Invoke();
        }


        public enum EBossSceenSequence
        {
            StageIntro,
            BossIntro,
            HeroIntro,
            BurstFlare,
        }
    }
}
