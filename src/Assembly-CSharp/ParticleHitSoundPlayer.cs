/*
 * Plays the inherited sound at each object its particles hit.
 */
using UnityEngine;


[RequireComponent(typeof (ParticleSystem))]
public class ParticleHitSoundPlayer : SoundPlayer {
    private void OnParticleCollision(GameObject other) {
        this.PlayFromPosition(other.transform.position);
    }
}
