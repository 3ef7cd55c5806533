/*
 * Sizes a trigger box from a capsule collider, leaving the bottom HeightRatio share of the
 * capsule's height uncovered. It also forwards collision-ignore requests to the capsule through
 * Physics2D.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class StairDetector : BaseComponent, IIgnoreCollision2D
{
    [SerializeField]
    private CapsuleCollider2D capsule;
    [SerializeField]
    private BoxCollider2D trigger;
    [SerializeField]
    [Range(0f, 1f)]
    public float HeightRatio;

    protected override void OnAwake()
    {
        trigger.isTrigger = true;
    }

    public void UpdateSize()
    {
        // Example: capsule height 2 and HeightRatio 0.25 give a = 0.5. The box is then 1.5 tall
        // and twice the capsule's width, centred 0.25 above the capsule centre, so its top edge
        // matches the capsule's top.
        float a = capsule.size.y * HeightRatio;
        trigger.size = new Vector2(capsule.size.x * 2, capsule.size.y - a);
        trigger.offset = new Vector2(capsule.offset.x, capsule.offset.y + a / 2);
    }

    public void IgnoreCollision(Collider2D other, bool ignore)
    {
        Physics2D.IgnoreCollision(this.capsule, other, ignore);
    }

    public bool IsCollisionIgnored(Collider2D other)
    {
        return Physics2D.GetIgnoreCollision(this.capsule, other);
    }
}
