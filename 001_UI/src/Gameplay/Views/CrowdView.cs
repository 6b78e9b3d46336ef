/*
 * Drives a list of crowd members: on enable each gets a random idle animation and a random hair
 * from the list for its gender, and every frame each may switch idle, more likely the longer since
 * its last change. Tint and the number of visible members can be set from outside.
 */
using SVGImporter;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Gameplay.Views
{
    public class CrowdView : MonoBehaviour
    {
        [SerializeField]
        private List<SVGAsset> m_MaleHairList;
        [SerializeField]
        private List<SVGAsset> m_FemaleHairList;

        [SerializeField]
        private List<CrowdMemberView> m_CrowdMemberList;
        [SerializeField]
        private float  m_MinIdleTime;
        [SerializeField]
        private float  m_MaxIdleTime;
        [SerializeField]
        private List<string>  m_IdleAnimationNames;

        private void OnEnable()
        {
            Init();
        }

        public void Init()
        {
            ScrambleIdles();
            ScrambleHair();
        }

        public void ScrambleIdles()
        {
            // Each member picks on its own; the integer Random.Range excludes the upper bound, so
            // every index in the list can come out.
            m_CrowdMemberList.ForEach(x => x.ChangeIdle(m_IdleAnimationNames[UnityEngine.Random.Range(0,m_IdleAnimationNames.Count)]));
        }

        public void ScrambleHair()
        {
            m_CrowdMemberList.ForEach(x => x.SetHair(x.gender == CrowdMemberView.ECrowdMemberGender.Male ? m_MaleHairList[UnityEngine.Random.Range(0,m_MaleHairList.Count)]: m_FemaleHairList[UnityEngine.Random.Range(0,m_FemaleHairList.Count)] ));
        }

        public void SetColor(Color color)
        {
            m_CrowdMemberList.ForEach(x => x.SetTint(color));
        }

        /// Shows a set number of crowd members 
        /// Useful function for testing effects.
        public void ShowCrowd(int numToShow)
        {
            // Members with an index below numToShow are activated and the rest deactivated, so
            // zero or less hides them all.
            for(int i=0; i < m_CrowdMemberList.Count; ++i)
            {
                m_CrowdMemberList[i].gameObject.SetActive(i < numToShow);
            }
        }

        void Update()
        {
            foreach (var crowdMember in m_CrowdMemberList)
            {
                float randomNum = UnityEngine.Random.Range(0f, 1f);

                // Elapsed time since the last change is clamped into [min, max] and mapped to
                // 0..1; e.g. min 2, max 10 and 6 seconds elapsed give 0.5, a one-in-two chance
                // this frame. At or past max the member always switches; at min it almost never
                // does. The chance applies once per frame, so the frame rate changes how soon a
                // switch comes.
                float timeDifferenceInSeconds = Mathf.Clamp((float)(DateTime.UtcNow - crowdMember.lastTimeIdleChanged).TotalSeconds, m_MinIdleTime, m_MaxIdleTime);

                float normalizedTimeDifference = (timeDifferenceInSeconds - m_MinIdleTime) / (m_MaxIdleTime - m_MinIdleTime);

                if (randomNum <= normalizedTimeDifference)
                {
                    crowdMember.ChangeIdle(m_IdleAnimationNames[UnityEngine.Random.Range(0, m_IdleAnimationNames.Count)]);
                }
            }
        }
    }
}
