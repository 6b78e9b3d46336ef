using UnityEngine;

namespace ObdeNix
{
    /// <summary>
    /// A custom component that allows a configurable offset to be applied to
    /// the render queue of the materials when enabled. I.E.,
    /// the rendering queue in the back end will be the shader's prefered rendering
    /// queue + the component's offset value.  Think of this as LAYERS of 
    /// rendering, except you can control the relationship between the 
    /// layers by the offset value - all per instance
    /// </summary>
    public class RenderLayerOffset : MonoBehaviour
    {
        /// <summary>
        /// Added to each shader's own queue, so it can be negative to draw earlier.
        /// </summary>
        [SerializeField]
        private int m_LayerOffset = 0;

        [SerializeField]
        private bool m_EffectChildren = false;

        void OnEnable()
        {
            SetQueueOnNode(gameObject);

            if (m_EffectChildren)
            {
                // GetComponentsInChildren includes this object, so its renderers are set a second
                // time with the same values.
                Transform[] childXforms = GetComponentsInChildren<Transform>();
                int count = childXforms.Length;
                for (int i = 0; i < count; i++)
                {
                    SetQueueOnNode(childXforms[i].gameObject);
                }
            }
        }
        
        private void SetQueueOnNode(GameObject obj)
        {
            // Fixup mesh renderers
            MeshRenderer mr = obj.GetComponent<MeshRenderer>();
            if (mr)
            {
                // Reading renderer.materials yields per-renderer material instances, so the change
                // affects this object only, not shared materials.
                Material[] mats = mr.materials;
                for (int i = 0, count = mats.Length; i < count; i++)
                {
                    // The offset starts from the shader queue rather than the current value, so
                    // enabling again does not add it twice.
                    mats[i].renderQueue = mats[i].shader.renderQueue + m_LayerOffset;
                }
                mr.materials = mats;
            }

            // Fixup skinned renderers
            SkinnedMeshRenderer smr = obj.GetComponent<SkinnedMeshRenderer>();
            if (smr)
            {
                Material[] mats = smr.materials;
                for (int i = 0, count = mats.Length; i < count; i++)
                {
                    mats[i].renderQueue = mats[i].shader.renderQueue + m_LayerOffset;
                }
                smr.materials = mats;
            }
        }
    }
}
