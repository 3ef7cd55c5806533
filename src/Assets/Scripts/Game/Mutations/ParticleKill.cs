/*
 * Kills any object tagged Zombie that the attached particles hit, using the first Health found on
 * it or its children and the configured damage type, which defaults to acid.
 */
using UnityEngine;

public class ParticleKill : BaseComponent
{
    [SerializeField]
    private DamageType damageType = DamageType.Acid;

    private void OnParticleCollision(GameObject other)
    {
        Health zombieHealth;

        if (other.HasAnyTags(Tag.Zombie) && other.GetComponentInChildren(out zombieHealth))
        {
            zombieHealth.Kill(transform, damageType);
        }
    }
}
