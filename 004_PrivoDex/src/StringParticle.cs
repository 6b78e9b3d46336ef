/*
 * Holds one text particle's data, which StringParticleAnimator fills each frame and passes to
 * SetParticles.
 */
using UnityEngine;

[System.Serializable]
public struct StringParticle {
   public string m_Text;
   public Vector2 m_Position;
   public Vector2 m_Scale;
   public Color32 m_Color;
}
