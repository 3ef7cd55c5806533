/*
 * Drives a thrown physics prop, such as a barrel, from spawn until it explodes, breaks or is
 * despawned back to the pool. Initialize chooses the layer and the damage trigger from the
 * explodeOn flags and starts a timer; collisions are ignored while that timer runs. After that,
 * OnCollide damages targets, uses the contact normal to decide whether the hit surface triggers
 * Explode, and plays hit sounds, while LateUpdate explodes a body that has come to rest. A prop
 * can carry a hidden parent object, which is restored in its place after the explosion. Save
 * snapshots the configuration and the nested reset class restores it when the pool despawns the
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

[SerializeInEditor("Barrel")]
[RequireComponent(typeof(PhysicObject))]
public sealed class PhysicObjectBehaviour : PropBehaviour, ITrigger2D
{
    /// <summary>
    /// Bit flags, so surfaces combine; ExplodeOnEverything below sets all four bits (15).
    /// </summary>
    [Flags]
    public enum ExplodeSurface
    {
        Wall = 1,
        Ground = 2,
        Ceiling = 4,
        Target = 8,
    }

    private const ExplodeSurface ExplodeOnEverything = ExplodeSurface.Wall | ExplodeSurface.Ground | ExplodeSurface.Ceiling | ExplodeSurface.Target;

    [SerializeField]
    private bool damageCharacterOnTrigger = true;
    /// <summary>
    /// Shared by every instance to read a contact point without allocating. GetContacts writes at
    /// most one entry here, so only the first contact is ever examined.
    /// </summary>
    private static readonly ContactPoint2D[] Contacts = new ContactPoint2D[1];
    /// <summary>
    /// Tolerance in degrees when OnCollide matches contact-normal angles to multiples of 45.
    /// </summary>
    private const float Espilon = 0.001f;

    public PhysicObjectAsset SharedAsset;
    [SerializeField]
    [Layer]
    private int defaultLayer;
    [SerializeField]
    [Layer]
    private int ignoreCharacterLayer;
    [SerializeField]
    private float ignoreCollisionDuration;
    [SerializeField]
    private PhysicObjectAnimationController animation;
    [SerializeField]
    private PhysicObject physic;
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("killTrigger")]
    private Collider2D damageTriger;
    [SerializeField]
    private Trigger rollingTrigger;
    [SerializeField]
    private SoundEventPlayer rollPlayer;
    [SerializeField]
    private SoundPlayer hitPlayer;
    [SerializeField]
    private Health health;
    [SerializeField]
    private ExplosionAsset explosion;
    [SerializeField]
    private bool explodeOnCollide;
    [SerializeField]
    [BitMask(typeof(ExplodeSurface))]
    private ExplodeSurface explodeOn = 0;
    [SerializeField]
    private bool damageCharacterOnCollide = false;
    [SerializeField]
    private float damageAmount = 0;
    [SerializeField]
    private DamageType damageType;
    [SerializeField]
    private LayerMask targetLayers;
    public bool CarryParent;

    /// <summary>
    /// Started by Initialize for ignoreCollisionDuration. While it runs, OnCollide returns early;
    /// once it completes, LateUpdate starts the stuck check.
    /// </summary>
    private Timer collisionIgnoreTimer;
    /// <summary>
    /// Set to true in LateUpdate and cleared only by the pool reset.
    /// </summary>
    private bool checkStuck = false;

    public PhysicObject Physic => physic;

    public DamageType DamageType { get { return damageType; } set { damageType = value; } }
    public LayerMask TargetLayers { get { return targetLayers; } set { targetLayers = value; } }
    public ExplosionAsset Explosion { get { return explosion; } set { explosion = value; } }
    public ExplodeSurface ExplodeOn { get { return explodeOn; } set { explodeOn = value; } }
    public bool DamageCharacterOnTrigger { get { return damageCharacterOnTrigger; } set { damageCharacterOnTrigger = value; } }
    public bool DamageCharacterOnCollide { get { return damageCharacterOnCollide; } set { damageCharacterOnCollide = value; } }
    public float IgnoreCollisionDuration { get { return ignoreCollisionDuration; } set { ignoreCollisionDuration = value; } }
    public Collider2D DamageTriger { get { return damageTriger; } set { damageTriger = value; } }
    public float DamageAmount { get { return damageAmount; } set { damageAmount = value; } }
    public SoundEventPlayer RollPlayer => rollPlayer;
    public SoundPlayer HitPlayer => hitPlayer;
    public Trigger RollingTrigger => rollingTrigger;
    public Transform ExplosionParent { get; set; }

    public Health Health => health;

    public int DefaultLayer { get { return defaultLayer; } set { defaultLayer = value; } }

    /// <summary>
    /// Object hidden by SetParent while this prop carries it; UnsetParent restores and clears it.
    /// </summary>
    GameObject parentObject;
    Health parentHealth;

    protected override void OnAwake()
    {
        OnSpawned();
    }

    public void OnSpawned()
    {
        Initialize();
    }

    public void Initialize()
    {
        exploded = false;
        // With the Target bit the object stays on DefaultLayer; without it, the object moves to
        // ignoreCharacterLayer and may use the damage trigger instead.
        bool explodeOnTarget = BitMask.HasAny((int)explodeOn, (int)ExplodeSurface.Target);
        gameObject.layer = explodeOnTarget ? DefaultLayer : ignoreCharacterLayer;
        // The trigger is off whenever Target is set, so trigger damage and exploding on a target
        // are never both active.
        damageTriger.enabled = damageCharacterOnTrigger && explodeOnTarget == false;
        collisionIgnoreTimer.Start(ignoreCollisionDuration);
    }

    public void LateUpdate()
    {
        // The stuck check only starts when an ignore duration was configured; with a duration of
        // 0, as after a pool reset, it never starts.
        if (ignoreCollisionDuration > 0 && collisionIgnoreTimer.IsComplete())
        {
            checkStuck = true;
        }

        if (checkStuck && !exploded)
        {
            // A squared speed below 0.01 means a speed below 0.1 units per second; the resting
            // prop then explodes at its own position.
            if (Math.Abs(physic.Body.velocity.sqrMagnitude) < 0.01f)
            {
                Explode(transform.position);
            }
        }
    }

    public void OnCollide(Collision2D collision)
    {
        if (!collision.enabled || collision.collider == null)
        {
            return;
        }

        // Nothing happens during the ignore window or after the first explosion, so the prop
        // explodes at most once until Initialize or the reset clears exploded.
        if (!collisionIgnoreTimer.IsCompleteOrStopped() || exploded)
        {
            return;
        }

        // A target is a collider whose layer is in targetLayers. Damage is sent before the
        // explosion decision, so a target can be damaged even when the prop does not explode.
        var isTarget = targetLayers.ContainsLayer(collision.collider.gameObject.layer);
        if (isTarget && damageCharacterOnCollide)
        {
            SendTargetDamage(collision.collider.gameObject);
        }

        // With all four flags set, the surface does not matter. Otherwise a target hit explodes
        // here only when the Target bit is set, and every other contact goes to the normal
        // classification below.
        if (explodeOn == ExplodeOnEverything || (isTarget && BitMask.HasAny((int)explodeOn, (int)ExplodeSurface.Target)))
        { 
            if (collision.GetContacts(Contacts) != 0)
            {
                Explode(Contacts[0].point);
            }
        }
        else
        {
            if (collision.GetContacts(Contacts) != 0)
            {
                // Determine on what surface the barrel is colliding to make it explode or not (divided by 45 degrees)
                
                var c = Contacts[0];
                var normal = (Vector2) c.normal;
                // Cross(normal, right).z equals -normal.y, so sign is -1 for upward normals and +1
                // for downward ones (Mathf.Sign gives +1 for 0). Example: normal (0,1) gives 90 *
                // -1 = -90 and is handled as Ground; normal (0,-1) gives +90 and is handled as
                // Ceiling.
                var sign = Mathf.Sign(Vector3.Cross(normal, Vector3.right).z);
                var angle = Vector2.Angle(normal, Vector2.right) * sign;

                // Only exactly horizontal normals count as walls. Normals at other angles than 45,
                // 90 or 135 degrees, of either sign, match no branch and never explode.
                if (normal == Vector2.left || normal == Vector2.right) 
                {
                    if (BitMask.HasAny((int)explodeOn, (int)ExplodeSurface.Wall))
                    {
                        Explode(c.point);
                    }
                }
                else if( MathHelper.AlmostEquals( angle, 90, Espilon ) || MathHelper.AlmostEquals( angle, 135, Espilon ) || MathHelper.AlmostEquals( angle, 45, Espilon ) )
                {
                    if (BitMask.HasAny((int)explodeOn, (int)ExplodeSurface.Ceiling))
                    {
                        Explode(c.point);
                    }
                }
                else if (MathHelper.AlmostEquals(angle, -90, Espilon) || MathHelper.AlmostEquals(angle, -135, Espilon) || MathHelper.AlmostEquals(angle, -45, Espilon))
                {
                    if (BitMask.HasAny((int)explodeOn, (int)ExplodeSurface.Ground))
                    {
                        Explode(c.point);
                    }
                }
            }
        }

        // The hit sound is suppressed after an explosion and once StartRollingSound's delayed call
        // has set rolling. Its parameter is the impact speed taken from relativeVelocity.
        if (!rolling && !exploded)
        {
            hitPlayer.PlayWithParam(SharedAsset.HitSoundParam, collision.relativeVelocity.magnitude);
        }
    }

    /// <summary>
    /// Hides the parent while this prop carries it; OnDamage brings it back only after the prop has
    /// exploded.
    /// </summary>
    public void SetParent(GameObject parent, Health parHealth)
    {
        parentObject = parent;
        parentObject.SetActive(false);
        parentHealth = parHealth;
    }

    public void OnDamage(Parameters param)
    {
        // Damage that reaches an exploded prop still carrying a parent releases the parent at the
        // prop's position and despawns the prop. It then forwards the same damage, attacker and
        // type to the parent's Health.
        if (exploded && parentObject != null)
        {
            UnsetParent();
            parentHealth.ReceiveDamage(
                        param.GetValue<float>("Damage"),
                        param.GetValue<Transform>("Attacker"),
                        param.GetValue<DamageType>("DamageType"),
                        null);
        }
    }

    public void OnDie(Parameters param)
    {
        if (!exploded)
        {
            Explode(transform.position);
        }
    }

    /// <summary>
    /// Requires a parent set by SetParent. The parent is reactivated where the prop is, then the
    /// prop goes back to the pool.
    /// </summary>
    public void UnsetParent()
    {
        parentObject.gameObject.SetActive(true);
        parentObject.transform.position = transform.position;
        parentObject = null;
        ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
    }

    bool rolling = false;
    Tween rollTimer;

    public void StartRollingSound()
    {
        if (!rollPlayer.IsPlaying)
        {
            rollPlayer.Play();
            // rolling becomes true only after 0.25 s of rolling sound, so brief rolls still allow
            // hit sounds; StopRollingSound kills this tween.
            rollTimer = Timer.DelayedCall(0.25f, () => rolling = true);
        }
    }
    public void StopRollingSound()
    {
        rollPlayer.Stop();
        rollTimer.Kill();
        rolling = false;
    }

    private Collider2D ignoredCollider;
    private bool exploded = false;

    /// <summary>
    /// Stores the collider so the pool reset can undo the pair. Both the solid collider and the
    /// damage trigger are toggled; a null collider is only recorded.
    /// </summary>
    public void IgnoreCollisions(Collider2D other, bool state)
    {
        ignoredCollider = other;
        if (ignoredCollider != null)
        {
            Physics2D.IgnoreCollision(physic.Collider, ignoredCollider, state);
            Physics2D.IgnoreCollision(damageTriger, ignoredCollider, state);
        }
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        // There is no layer filter here: any collider entering the enabled trigger is damaged if
        // it has a Health in its children.
        if (damageCharacterOnTrigger)
        {
            SendTargetDamage(other.gameObject);
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
    }

    void SendTargetDamage( GameObject target )
    {
        // Damage is applied 0.1 s later. The lambda reads damageAmount and damageType when it
        // runs, not when it is scheduled.
        Timer.DelayedCall(0.1f, () => DamageTarget(target, damageAmount, damageType));
    }

    void DamageTarget(GameObject target, float damage, DamageType type )
    {
        Health targetHealth;
        // Targets without a Health found by GetComponentInChildren are skipped silently.
        if (target.GetComponentInChildren(out targetHealth))
        {
            targetHealth.ReceiveDamage(damage, transform, type);
        }
    }

    void Explode( Vector3 position )
    {
        // Set first so that OnCollide, LateUpdate and OnDie ignore the prop from here on.
        exploded = true;

        StopRollingSound();
        physic.Body.ResetVelocity();

        // With an explosion asset, the animation plays at the contact point, but the explosion
        // object is created at the prop's own position under ExplosionParent and the prop despawns
        // at once. Without one, a hit animation keeps the prop spawned with its damage trigger
        // off; with no hit animation, the prop despawns immediately.
        if (explosion != null)
        {
            animation.PlayExplosion(position);
            physic.Body.isKinematic = true;
            explosion.CreateGameObject(ExplosionParent, transform.position, false);
            ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
        }
        else
        {
            if (!SharedAsset.HitAnimation.IsNullOrEmpty())
            {
                damageTriger.enabled = false;
                animation.PlayHit();
            }
            else
            {
                ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
            }
        }
    }

    IEnumerator DespawnAfter()
    {
        yield return Wait.ForEndOfFrame;
    }

    private void OnDespawned()
    {
        // Restores the state captured by Save when the pool takes the object back.
        this.Reset<ResetPhysicBarrelBehaviour, PhysicObjectBehaviour>(this);
    }
    
    public override IResetComponent<BaseComponent> Save()
    {
        var reset = new ResetPhysicBarrelBehaviour();
        reset.Save(this);
        return reset;
    }

    /// <summary>
    /// Snapshot of the settings taken by Save. Reset restores them and also clears runtime state:
    /// it undoes IgnoreCollisions, stops the roll sound and timers, and clears the rolling,
    /// exploded and stuck flags.
    /// </summary>
    class ResetPhysicBarrelBehaviour : ResetBaseComponent, IResetComponent<PhysicObjectBehaviour>
    {
        ExplosionAsset explosion;
        int defaultLayer;
        int ingoreCharacterLayer;
        ExplodeSurface explodeOn;
        bool damageCharacterOnTrigger = true;
        bool damageCharacterOnCollide;
        LayerMask characterLayers;
        public void Save(PhysicObjectBehaviour component)
        {
            base.Save(component);
            explosion = component.explosion;
            defaultLayer = component.DefaultLayer;
            ingoreCharacterLayer = component.ignoreCharacterLayer;
            explodeOn = component.explodeOn;
            damageCharacterOnTrigger = component.damageCharacterOnTrigger;
            damageCharacterOnCollide = component.damageCharacterOnCollide;
            characterLayers = component.targetLayers;
        }

        public void Reset(PhysicObjectBehaviour component)
        {
            base.Reset(component);
            component.IgnoreCollisions(component.ignoredCollider, false);
            component.explosion = explosion;
            component.DefaultLayer = defaultLayer;
            component.ignoreCharacterLayer = ingoreCharacterLayer;
            component.explodeOn = explodeOn;
            component.damageCharacterOnTrigger = damageCharacterOnTrigger;
            component.damageCharacterOnCollide = damageCharacterOnCollide;
            component.targetLayers = characterLayers;
            component.StopRollingSound();
            component.rollTimer.Kill();
            // Zeroing the duration turns off the LateUpdate stuck check until a caller sets
            // IgnoreCollisionDuration again.
            component.ignoreCollisionDuration = 0;
            component.collisionIgnoreTimer.Stop();
            component.rolling = false;
            component.exploded = false;
            component.checkStuck = false;
        }
    }
}
