/*
 * Plays a collision sound for a 2D rigidbody when the scaled impact speed reaches a threshold.
 * Contacts can be limited to chosen layers, and the speed can be passed to an FMOD parameter. A
 * timer limits how often it plays: 0.1 seconds after Awake, then 0.25 seconds after each sound.
 */
using UnityEngine;


[RequireComponent(typeof (Rigidbody2D))]
public class PhysicSounds : SoundPlayer {
    [UnityEngine.SerializeField]
    private bool relativeVelocity;

    [UnityEngine.SerializeField]
    private bool checkLayers;

    [UnityEngine.SerializeField]
    private LayerMask detectedLayers;

    [UnityEngine.SerializeField]
    private string velocityParameter;

    [UnityEngine.SerializeField]
    private float velocityThreshold = 0.01f;

    [UnityEngine.SerializeField]
    private float velocityImpatcScale = 1f;

    /// <summary>
    /// This buffer is shared by every instance and holds one entry, so only the first contact of a
    /// collision is checked against the layers.
    /// </summary>
    private static readonly ContactPoint2D[] Contacts = new ContactPoint2D[1];

    private Timer lastPlayedTimer;
    private Rigidbody2D body;

    protected override void OnAwake() {
        this.body = base.GetComponent<Rigidbody2D>();
        this.lastPlayedTimer.Start(0.1f);
    }

    public void OnCollisionEnter2D(Collision2D collision) {
        if (!this.enabled) {
            return;
        }

        if (this.lastPlayedTimer.IsCompleteOrStopped()) {
            if (this.checkLayers) {
                var collisionCount = collision.GetContacts(Contacts);

                if (collisionCount == 0) {
                    return;
                }

                foreach (ContactPoint2D point in Contacts) {
                    if (!LayerMaskExtensions.ContainsLayer(this.detectedLayers, point.collider.gameObject.layer)) {
                        return;
                    }
                }
            }

            var magnitude = this.relativeVelocity ? collision.relativeVelocity.magnitude : this.body.velocity.magnitude;

            // Example: speed 0.02 with scale 1 and threshold 0.01 plays. The unscaled magnitude is
            // what goes to the parameter.
            if (magnitude * this.velocityImpatcScale >= this.velocityThreshold) {
                if (velocityParameter.IsNullOrEmpty()) {
                    this.Play();
                }
                else {
                    this.PlayWithParam(this.velocityParameter, magnitude);
                }

                this.lastPlayedTimer.Start(0.25f);
            }
        }
    }
}
