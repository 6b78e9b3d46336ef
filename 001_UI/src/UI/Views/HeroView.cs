using System.Collections.Generic;
using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// The hero on stage: the attack played on each tap and the outfit pieces worn. Each outfit
    /// list holds one art object per variation, in the order of the variation data.
    /// </summary>
    public class HeroView : MonoBehaviour
    {
        public Animator animator;
        public HeroAttackEffect attackEffect;
        public List<GameObject> bodyVariations = new List<GameObject>();
        public List<GameObject> guitarVariations = new List<GameObject>();
        public List<GameObject> bandanaVariations = new List<GameObject>();

        public void PlayAttack(bool isCrit)
        {
            animator.Play(isCrit ? "CritAttack" : "Attack", 0, 0f);
            attackEffect.ResetAttackEffect();
        }

        public void SetBodyVariation(int id)
        {
            ShowVariation(bodyVariations, id);
        }

        public void SetGuitarVariation(int id)
        {
            ShowVariation(guitarVariations, id);
        }

        public void SetBandanaVariation(int id)
        {
            ShowVariation(bandanaVariations, id);
        }

        private static void ShowVariation(List<GameObject> variations, int id)
        {
            for (int i = 0; i < variations.Count; i++)
            {
                variations[i].SetActive(i == id);
            }
        }
    }
}
