using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// The renderer is looked up with GetComponent on every enable and every frame, so this attribute
/// keeps one on the same object.
/// </summary>
[RequireComponent(typeof(IStringParticleRenderer))]
public class StringParticleAnimator : MonoBehaviour {

   /// <summary>
   /// One live label stored in a per-type ring buffer, holding what is fixed when it is fired.
   /// </summary>
   private struct ParticleData {
      public int m_Type; // Which element of m_ParticleTypes should be rendered
      public string m_Text;
      public Vector2 m_OriginPosition;
      public Color m_ImpactColor;
      public Vector2 m_ImpactScale;
      public float m_TimeRatio; // Ranges from [0, 1] indiciting % of the time the particle has been alive
   }

   /// <summary>
   /// Shared look of one label kind. Every curve and gradient is sampled at the particle's time
   /// ratio, or at the impact level for the Impact fields.
   /// </summary>
   [Serializable]
   public struct ParticleTypeData {
      // Position, scale, and color over time. Sample time is calculated as (currentTime / lifetime)
      public AnimationCurve m_XPositionTime;
      public AnimationCurve m_YPositionTime;
      public AnimationCurve m_XScaleTime;
      public AnimationCurve m_YScaleTime;
      public Gradient m_ColorTime;

      public AnimationCurve m_XScaleImpact; // Sample time is passed in when the particle is fired (between 0 and 1)
      public AnimationCurve m_YScaleImpact; // Multiply the scale calculated by m_X/YScaleTime with this
      public Gradient m_ColorImpact; // Multiply the color calculated by m_ColorTime with this

      public float m_ParticleLife; // Lifetime in seconds
   }

   public ParticleTypeData[] m_ParticleTypes;
   [SerializeField] protected int m_MaxStringLength; // Max number of characters a string can have
   [SerializeField] protected int m_MaxParticleCount; // Max number of particles per type defined above

   /// <summary>
   /// Indexed [type, slot]. Each row is a ring buffer of m_MaxParticleCount slots, walked from
   /// m_OldestParticleIndex for m_LiveParticleCount entries.
   /// </summary>
   private ParticleData[,] m_Particles;
   private int[] m_LiveParticleCount; // Number of 'alive' particles for each type (same index as m_ParticleTypes)
   private int[] m_OldestParticleIndex; // Index of the oldest alive particle for each type in m_Paricles
   private int[] m_NewParticleIndex; // Index in m_Particles where the next particle will spawn
   private StringParticle[] m_RenderParticles; // Stores the particles that are passed to the IStringParticleRenderer every frame

   public int GetNumParticles() {
      int numParticles = 0;
      for (int currType = 0; currType < m_ParticleTypes.Length; ++currType) {
         numParticles += m_LiveParticleCount[currType];
      }
      return numParticles;
   }

   public bool HasActiveParticles {
      // The arrays are null while disabled, so this must not call into them before OnEnable.
      get { return m_Particles != null && GetNumParticles() > 0; }
   }

   // Spawn a particle
   // The type of particle is determined by m_ParticleTypes[type]
   // The impactLevel is used to modulate the color and scale for the particle at birth
   // All of these parameters are passed into the renderer that IStringParticleRenderer() points to every frame
   public void FireParticle(string text, Vector2 position, int type = 0, float impactLevel = 0.0f) {
      if (text.Length > m_MaxStringLength) {
         throw new ArgumentException("'" + text + "' exceeds maximum string length of " + m_MaxStringLength);
      }
      if (type >= m_ParticleTypes.Length || type < 0) {
         throw new ArgumentException("Invalid particle type " + type + ". This animator only has " + m_ParticleTypes.Length + " particle types.");
      }
      // The limit covers all types together, not each type, because every type writes into the
      // single m_RenderParticles array of m_MaxParticleCount entries.
      if (GetNumParticles() >= m_MaxParticleCount) {
         Debug.LogWarning("Maximum particle count of " + m_MaxParticleCount + " reached on particle animator " + name);
         return;
      }

      ParticleTypeData currentTypeData = m_ParticleTypes[type];

      m_Particles[type, m_NewParticleIndex[type]].m_Type = type;
      m_Particles[type, m_NewParticleIndex[type]].m_Text = text;
      // Stored in local space, so moving the object afterwards also moves labels that are already
      // in flight.
      m_Particles[type, m_NewParticleIndex[type]].m_OriginPosition = transform.worldToLocalMatrix.MultiplyPoint(position);
      m_Particles[type, m_NewParticleIndex[type]].m_ImpactColor = currentTypeData.m_ColorImpact.Evaluate(impactLevel);
      m_Particles[type, m_NewParticleIndex[type]].m_ImpactScale.x = currentTypeData.m_XScaleImpact.Evaluate(impactLevel);
      m_Particles[type, m_NewParticleIndex[type]].m_ImpactScale.y = currentTypeData.m_YScaleImpact.Evaluate(impactLevel);
      m_Particles[type, m_NewParticleIndex[type]].m_TimeRatio = 0.0f;
      // Wrap the write slot. The check above keeps it from overwriting a live slot.
      if (++m_NewParticleIndex[type] >= m_MaxParticleCount) {
         m_NewParticleIndex[type] = 0;
      }
      m_LiveParticleCount[type]++;
   }

   void OnEnable () {
      // Enabling rebuilds every buffer, so any labels alive before a disable are lost.
      m_Particles = new ParticleData[m_ParticleTypes.Length, m_MaxParticleCount];
      m_LiveParticleCount = new int[m_ParticleTypes.Length];
      m_OldestParticleIndex = new int[m_ParticleTypes.Length];
      m_NewParticleIndex = new int[m_ParticleTypes.Length];
      m_RenderParticles = new StringParticle[m_MaxParticleCount];

      IStringParticleRenderer renderer = GetComponent(typeof(IStringParticleRenderer)) as IStringParticleRenderer;
      // The renderer is sized once here. Changing either limit at runtime needs a re-enable.
      renderer.Init(m_MaxParticleCount, m_MaxStringLength);
   }

   void OnDisable () {
      // Setting this to null makes HasActiveParticles report false while disabled.
      m_Particles = null;
      m_RenderParticles = null;
   }

   void LateUpdate () {
      IStringParticleRenderer renderer = GetComponent(typeof(IStringParticleRenderer)) as IStringParticleRenderer;

      if (GetNumParticles() == 0) {
         // An empty list is still sent so the renderer clears the labels drawn last frame.
         renderer.SetParticles(m_RenderParticles, 0);
         return;
      }

      int newParticleCount = 0;

      for (int currType = 0; currType < m_ParticleTypes.Length; ++currType) {

         int index = m_OldestParticleIndex[currType];
         for (int currLiveParticle = 0; currLiveParticle < m_LiveParticleCount[currType]; ++currLiveParticle) {
            ParticleData particle = m_Particles[currType, index];

            ParticleTypeData currentTypeData = m_ParticleTypes[particle.m_Type];
            // The ratio is clamped at 1. For example, a 0.5 s life at a deltaTime of 0.02 adds
            // 0.04 each frame and reaches 1 after 25 frames.
            particle.m_TimeRatio = Mathf.Min(particle.m_TimeRatio + Time.deltaTime / currentTypeData.m_ParticleLife, 1.0f);
            Vector2 newPosition = new Vector2(currentTypeData.m_XPositionTime.Evaluate(particle.m_TimeRatio), currentTypeData.m_YPositionTime.Evaluate(particle.m_TimeRatio));
            Vector2 newScale = new Vector2(currentTypeData.m_XScaleTime.Evaluate(particle.m_TimeRatio) * particle.m_ImpactScale.x, currentTypeData.m_YScaleTime.Evaluate(particle.m_TimeRatio) * particle.m_ImpactScale.y);

            m_RenderParticles[newParticleCount].m_Text = particle.m_Text;
            // Position curves give an offset from the local spawn point, not an absolute position.
            m_RenderParticles[newParticleCount].m_Position = particle.m_OriginPosition + newPosition;
            m_RenderParticles[newParticleCount].m_Scale = newScale;
            m_RenderParticles[newParticleCount].m_Color = currentTypeData.m_ColorTime.Evaluate(particle.m_TimeRatio) * particle.m_ImpactColor;

            newParticleCount++;
            // ParticleData is a struct, so the updated copy has to be written back.
            m_Particles[currType, index] = particle;
            if (++index >= m_MaxParticleCount) {
               index = 0;
            }
         }

         // Kill off old particles
         while (m_Particles[currType, m_OldestParticleIndex[currType]].m_TimeRatio >= 1.0f && (m_OldestParticleIndex[currType] != m_NewParticleIndex[currType] || m_LiveParticleCount[currType] == m_MaxParticleCount)) {
            if (++m_OldestParticleIndex[currType] >= m_MaxParticleCount) {
               m_OldestParticleIndex[currType] = 0;
            }
            m_LiveParticleCount[currType]--;
         }
      }

      renderer.SetParticles(m_RenderParticles, newParticleCount);
   }

   void Reset () {
      // The default type gets a lifetime of 1 so the time-ratio division in LateUpdate has a
      // non-zero divisor.
      m_ParticleTypes = new ParticleTypeData[] { new ParticleTypeData { m_ParticleLife = 1.0f } };
   }
}
