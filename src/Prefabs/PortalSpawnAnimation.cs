/*
 * Drives a portal's visuals: an Animator bool and trigger, a tk2d sprite animation for spawns, and
 * a particle system for the active state. The references are used without null checks.
 */
using UnityEngine;

public class PortalSpawnAnimation : BaseComponent
{
    public Animator animator = null;
    public tk2dSpriteAnimator tk2dAnimator = null;
    public ParticleSystem particles = null;

    /// <summary>
    /// true runs ActivationEffect and false runs DectivationEffect.
    /// </summary>
    public void StartEffect(bool active)
    {
        if (active)
        {
            ActivationEffect();
        }
        else
        {
            DectivationEffect();
        }
    }

    public void SpawnEffect()
    {
        animator.SetTrigger("TriggerSpawn");

        tk2dAnimator.Play();
    }

    public void ActivationEffect()
    {
        animator.SetBool("IsActive", true);
        particles.Play();
    }

    public void DectivationEffect()
    {
        animator.SetBool("IsActive", false);
        particles.Stop();
    }
}
