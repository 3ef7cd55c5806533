/*
 * Gives its bonus reward the first time anything tagged Zombie touches the barrel, by either
 * collision or trigger. The body stays kinematic from creation until OnAwake hands it to physics.
 * Reward then plays the reward animation, freezes the body, disables all colliders and the
 * trigger, gives the reward and sends OnUnlocked. The rewarded flag makes every later call do
 * nothing.
 */
using UnityEngine;

/// <summary>
/// Encapsulates the prop behaviour
/// </summary>
[SerializeInEditor]
public class BonusBarrelBehaviour : PropBehaviour
{
    [SerializeField]
    private BonusReward bonusReward;

    [SerializeField]
    private Rigidbody2D body;

    [SerializeField]
    private Collider2D[] colliders;

    [SerializeField]
    private Collider2D trigger;

    [HideInInspector, SerializeInEditor]
    public Framework.Events.SignalSender OnUnlocked;

    private BonusBarrelAnimationController animator;

    private bool rewarded;

    /// <summary>
    /// Reward given when hit by a zombie.
    /// </summary>
    public BonusReward BonusReward { get { return bonusReward; } }

    protected override void OnCreate()
    {
        base.OnCreate();
        animator = AnimationController as BonusBarrelAnimationController;

        body.isKinematic = true;
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        body.isKinematic = false;
    }

    /// <summary>
    /// Awards the bonus reward to the player.
    /// </summary>
    public void Reward()
    {
        // The rewarded flag makes a second zombie contact do nothing.
        if (rewarded)
            return;

        animator.Reward();

        body.ResetVelocity();

        // Velocity is cleared first; becoming kinematic with zero gravity then keeps the barrel
        // still where it was hit.
        body.isKinematic = true;
        body.gravityScale = 0.0f;

        for (var i = 0; i < colliders.Length; i++)
            colliders[i].enabled = false;

        trigger.enabled = false;

        bonusReward.GiveReward();
        OnUnlocked.Send();
        rewarded = true;
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.HasAnyTags(Tag.Zombie))
            Reward();
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.HasAnyTags(Tag.Zombie))
            Reward();
    }
}
