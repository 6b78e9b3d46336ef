/*
 * Contract for drawing text particles: StringParticleAnimator calls Init once in OnEnable, then
 * SetParticles every LateUpdate.
 */
using UnityEngine;

public interface IStringParticleRenderer {
   void Init(int maxParticles, int maxStringLength);
   void SetParticles(StringParticle[] particles, int numParticles);
}
