using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// The burst played on a purchase button: it jumps to the anchor of the bought target, grows
    /// to full size over effectDuration seconds and hides.
    /// </summary>
    public class PurchaseVFX : MonoBehaviour
    {
        /// <summary>
        /// Where the burst plays for one target. For a list of rows (skills, sidekicks) the anchor
        /// is the rows' parent, and with pickChildByIndex the index given to Activate picks the row.
        /// </summary>
        [Serializable]
        public class TargetAnchor
        {
            public PurchaseVFXTarget target;
            public Transform anchor;
            public bool pickChildByIndex;
        }

        public GameObject effectObject;
        public float effectDuration = 0.5f;
        public List<TargetAnchor> anchors = new List<TargetAnchor>();

        private float m_Elapsed = float.PositiveInfinity;

        /// <summary>
        /// A target with no anchor plays the burst where it last was.
        /// </summary>
        public void Activate(PurchaseVFXTarget target, int index = 0)
        {
            TargetAnchor targetAnchor = anchors.Find(x => x.target == target);
            if (targetAnchor != null)
            {
                Transform anchor = targetAnchor.anchor;
                if (targetAnchor.pickChildByIndex && index < anchor.childCount)
                {
                    anchor = anchor.GetChild(index);
                }
                effectObject.transform.position = anchor.position;
            }

            m_Elapsed = 0f;
            effectObject.transform.localScale = Vector3.zero;
            effectObject.SetActive(true);
        }

        void Update()
        {
            if (m_Elapsed < effectDuration)
            {
                m_Elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(m_Elapsed / effectDuration);
                effectObject.transform.localScale = new Vector3(t, t, 1f);

                if (m_Elapsed >= effectDuration)
                {
                    effectObject.SetActive(false);
                }
            }
        }
    }
}
