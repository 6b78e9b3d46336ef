/*
 * Before its camera renders, publishes that camera's aspect ratio as a global shader float under a
 * configurable name.
 */
using UnityEngine;

namespace ObdeNix
{
    [RequireComponent(typeof(Camera))]
    public class ShaderAspectTransfer : MonoBehaviour
    {
        public string m_ShaderParameter = "RenderAspect";

        Camera m_AspectCamera = null;

        void OnEnable()
        {
            m_AspectCamera = GetComponent<Camera>();
        }

        void OnDisable()
        {
            m_AspectCamera = null;
        }

        public void OnPreRender()
        {
            // A null or empty parameter name skips the call.
            if(!string.IsNullOrEmpty(m_ShaderParameter))
            {
                Shader.SetGlobalFloat(m_ShaderParameter, m_AspectCamera.aspect);
            }
        }
    }
}
