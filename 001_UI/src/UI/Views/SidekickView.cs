/*
 * Runs a sidekick's in-scene attack loop and its burnout visuals. UpdateView sets the attack
 * interval and restarts the countdown, while UpdateAttackSpeed changes only the interval used
 * after the next attack. Each frame Update counts down; at zero it calls onSidekickAttackCB, which
 * must be assigned by then, then resets the timer and projectile and replays the Attack animation.
 * Update also consumes a tap flag set from outside to reset the HeroAttackEffect.
 */
using UI.Models;
using UI.Controllers;
using Gameplay;
using UnityEngine;

namespace UI.Views
{
    public class SidekickView : MonoBehaviour
    {
        public delegate void Callback();
        public delegate void EmptyCB();

        public struct ViewData
        {
            public double attackSpeed;
        }

        public Animator animator;
        public SidekickProjectile myProjectile;

        private double m_AttackSpeed;
        private double m_AttackTimer;

        public EmptyCB onSidekickAttackCB;
        public TouchTrigger onTriggerDelegate;

        public bool wasTapped;

        public GameObject ashPile;
        public BurnoutFXTimer deathFX;
        public float burnoutFlameDuration = 1.5f;
        private float m_BurnoutTimer;

        public void Init(TouchTrigger.Callback onClick)
        {
            onTriggerDelegate.Init(onClick);
        }

        public void UpdateView(ViewData viewData)
        {
            m_AttackSpeed = viewData.attackSpeed;
            // Restarting the countdown here delays the first attack by one full interval after
            // this call.
            m_AttackTimer = m_AttackSpeed;
        }

        public void UpdateAttackSpeed(double speed)
        {
            m_AttackSpeed = speed;
        }

        public void Burnout(bool showFX)
        {
            // The ash pile appears whether or not the flame effect plays, and Revive hides it
            // again.
            if(showFX)
            {
                deathFX.StartFX(burnoutFlameDuration);
            }
            ashPile.gameObject.SetActive(true);

        }

        public void Revive()
        {
            ashPile.gameObject.SetActive(false);
        }

        void Update()
        {
            // The interval is in seconds, like Time.deltaTime; with an interval of 1.5 an attack
            // fires about every 1.5 seconds, and at most once per frame.
            m_AttackTimer -= Time.deltaTime;
            if (m_AttackTimer <= 0f)
            {
                onSidekickAttackCB();
                m_AttackTimer = m_AttackSpeed;
                if (myProjectile != null)
                {
                    myProjectile.ResetProjectile(m_AttackSpeed);
                }
                // A normalized time of 0 restarts Attack from its first frame even when it is
                // already playing.
                animator.Play("Attack", 0, 0f);
            }

            if(wasTapped)
            {
                GetComponent<HeroAttackEffect>().ResetAttackEffect();
                wasTapped = false;
            }
        }
    }
}
