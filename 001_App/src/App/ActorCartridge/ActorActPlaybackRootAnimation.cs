/*
 * Forwards root motion from a separately referenced animator to a linked ActorActPlayback. When
 * both references are set, velocity is passed on each call, and rotation only for actors with
 * UseRootRotationAnimation. Nothing happens if either reference is unset.
 */
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;
namespace App.ActorCartridge
{
    public class ActorActPlaybackRootAnimation : GameFrameBehaviour
    {
        [SerializeField] private ActorActPlayback m_actPlayback;
        public ActorActPlayback actPlayback { get { return m_actPlayback; } set { m_actPlayback = value; } }

        [SerializeField] private Animator m_animator;
        public Animator animator { get { return m_animator; } set { m_animator = value; } }

        private void OnAnimatorMove()
        {
            if (m_animator != null && m_actPlayback != null)
            {
                m_actPlayback.SetAnimatorVelocity(m_animator.velocity);
                if (m_actPlayback.actor.isSpec(Actor.Spec.UseRootRotationAnimation))
                {
                    m_actPlayback.SetAnimatorRotation(m_animator.deltaRotation);
                }
            }
        }
    }
}
