/*
 * Sets the attached camera's orthographic projection so its half-height changes linearly with
 * aspect ratio between two tuned sizes, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class BkgAutoSizing : MonoBehaviour {

    const float k_AspectRatioFor3_4 = .75f;
    const float k_AspectRatioFor9_16 = .5625f;

    private Camera m_Camera;    
    public float orthoSizeFor34 = 5.95f;
    public float orthoSizeFor69 = 6.67f;	

    private void OnEnable()
    {
        m_Camera = GetComponent<Camera>();
        SetOrthographicSize();
    }
    
    private void OnDisable()
    {
        // Restores Unity's automatic projection once the component is disabled.
        m_Camera.ResetProjectionMatrix();
        m_Camera = null;
    }

    private void SetOrthographicSize()
    {
        // Draws a line through (0.75, orthoSizeFor34) and (0.5625, orthoSizeFor69). With the
        // defaults, the slope is -0.72 / 0.1875 = -3.84, so an aspect of 0.75 gives 6.67 - 0.72 =
        // 5.95. Other aspects extrapolate along the same line.
        float slope = (orthoSizeFor34 - orthoSizeFor69) / (k_AspectRatioFor3_4 - k_AspectRatioFor9_16);
        float halfHeight = orthoSizeFor69 + (slope * (m_Camera.aspect - k_AspectRatioFor9_16));
        float halfWidth = halfHeight * m_Camera.aspect;
        m_Camera.projectionMatrix = Matrix4x4.Ortho(-halfWidth, halfWidth, -halfHeight, halfHeight, m_Camera.nearClipPlane, m_Camera.farClipPlane);		
    }

}
