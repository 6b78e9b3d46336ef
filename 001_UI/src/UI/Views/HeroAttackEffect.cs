using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// The hit effect on a tapped character: each reset shows the effect object from the start for
    /// effectDuration seconds.
    /// </summary>
    public class HeroAttackEffect : UnlockEffectView
    {
        public void ResetAttackEffect()
        {
            ResetEffect();
        }
    }
}
