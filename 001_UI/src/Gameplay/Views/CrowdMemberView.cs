/*
 * Lets a crowd member swap its hair graphic, tint all its vector renderers and restart its
 * animator on a named idle state, stamping the time of each idle change.
 */
using SVGImporter;
using UnityEngine;
using System;

namespace Gameplay.Views
{
    public class CrowdMemberView : MonoBehaviour
    {
        public enum ECrowdMemberGender
        {
            Male,
            Female
        }

        [SerializeField]
        private SVGRenderer m_Hair;
        [SerializeField]
        private float m_TintAmount;
        [NonSerialized]
        public DateTime lastTimeIdleChanged;
        public ECrowdMemberGender gender;

        private Animator m_Animator
        {
            get { return GetComponent<Animator>(); }
        }

        public void SetHair(SVGAsset newHair)
        {
            m_Hair.vectorGraphics = newHair;
        }

        public void SetTint(Color color)
        {
            var renderers = new System.Collections.Generic.List<SVGRenderer>(GetComponentsInChildren<SVGRenderer>(true));

            // m_TintAmount blends from white toward the given color, e.g. 0.25 goes a quarter of
            // the way; inactive child renderers are tinted too.
            renderers.ForEach(x => x.color = Color.Lerp(Color.white, color, m_TintAmount) );
        }

        public void ChangeIdle(string idleName)
        {
            // Starting at a random normalized time keeps members on the same idle out of step; the
            // stamp below is what CrowdView reads to time the next change.
            m_Animator.Play(idleName, 0, UnityEngine.Random.Range(0f, 1f));
            lastTimeIdleChanged = DateTime.UtcNow;
        }
    }
}
