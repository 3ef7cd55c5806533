/*
 * Drives a laser prop that casts a ray every frame and draws the beam up to the first obstacle.
 * While particles are on, it keeps a hit effect at the contact point. IsActive and the SetActive
 * methods only toggle the animator's firing flag, while OnActivate and OnDeactivate switch the
 * trigger, the particles and the sound. Hit effects come from EffectManager and are returned to
 * the pool manager when one exists; otherwise they are destroyed.
 */
using UnityEngine;

[SerializeInEditor]
public class LaserBehaviour : BaseComponent, IActivable, IDeserializable
{
    [SerializeField] private LayerMask obstacleLayers;
    [SerializeField] private float distance;
    [SerializeField] private LineDetection detector;
    [SerializeField] private Trigger trigger;
    [SerializeField] private SoundPlayer sound;
    [SerializeField] private LaserRenderer laserRenderer;
    [SerializeField] private VisualEffect hitParticles;
    [SerializeField] private Animator animator;

    private bool isActive;
    private bool playParticules;
    private Transform currentEffect;
    /// <summary>
    /// Extra length drawn beyond the ray distance. With a distance of 5 and the default offset, the
    /// beam is 5.25 long.
    /// </summary>
    [SerializeField] private float offset = .25f;

    [SerializeInEditor] public bool IsActive
    {
        get { return isActive; }
        // Routing through SetActive keeps the animator in step when the value is set from
        // serialized data.
        private set { SetActive(value); }
    }

    [SerializeInEditor]
    public float Distance
    {
        get { return distance; }
        set
        {
            distance = value;
            // The detector and the renderer both follow the new distance, and the renderer adds
            // the offset.
            detector.Distance = distance;
            laserRenderer.Distance = distance + offset;
        }
    }

    public void OnDeserialized()
    {
    }

    public void OnGameObjectDeserialized()
    {
        trigger.SetActive(IsActive);
    }

    public void Update()
    {
        var hit = Physics2D.Raycast(
            detector.Origin.position,
            detector.TransformedDirection,
            distance,
            obstacleLayers);

        // A hit shortens the beam to the contact point, so a wall 2 units away draws 2.25 with the
        // default offset.
        if (hit.collider != null)
        {
            laserRenderer.Distance = hit.distance + offset;
            if (playParticules)
            {
                // The effect is spawned once and afterwards only moved when the hit point has
                // noticeably shifted.
                if (currentEffect == null)
                {
                    currentEffect =
                        ComponentSingleton<EffectManager>.Instance.PlayEffect(hitParticles, null, hit.point,
                            RotateParticles(hit.normal));
                }
                else if (!MathHelper.AlmostEquals(currentEffect.position, hit.point))
                {
                    currentEffect.position = hit.point;
                    currentEffect.rotation = RotateParticles(hit.normal);
                }
            }
        }
        else if (playParticules)
        {
            StopParticles();
            laserRenderer.Distance = distance + offset;
        }
    }

    private Quaternion RotateParticles(Vector3 normal)
    {
        // Turns the effect's up axis onto the surface normal: a floor with normal (0,1) gives no
        // rotation, and a wall facing (-1,0) gives 90 degrees about z.
        return Quaternion.FromToRotation(Vector3.up, normal);
    }

    public void Break()
    {
        // Switches off the trigger and the drawn beam and removes the hit effect.
        trigger.SetInactive();
        laserRenderer.enabled = false;
        StopParticles();
    }

    public void OnActivate()
    {
        trigger.SetActive(true);
        // Enables particle tracking in Update and spawns the first effect right away if the ray
        // already hits something.
        playParticules = true;

        var hit = Physics2D.Raycast(
            detector.Origin.position,
            detector.TransformedDirection,
            distance,
            obstacleLayers);

        if (hit.collider != null)
        {
            currentEffect =
                ComponentSingleton<EffectManager>.Instance.PlayEffect(hitParticles, null, hit.point,
                    RotateParticles(hit.normal));
        }

        sound.Play();
    }

    public void OnDeactivate()
    {
        trigger.SetActive(false);
        playParticules = false;
        StopParticles();
    }

    public void StopParticles()
    {
        // With a pool manager present, the effect goes back to the pool; otherwise its game object
        // is destroyed.
        if (GamePoolManager.HasInstance())
        {
            ComponentSingleton<GamePoolManager>.Instance.Despawn(currentEffect);
            currentEffect = null;
        }
        else if (currentEffect != null)
        {
            Destroy(currentEffect.gameObject);
        }
    }

    public void OnDestroy()
    {
        if (ApplicationClosing)
            return;

        StopParticles();
    }

    public void SetActive(bool state)
    {
        if (state)
        {
            SetActive();
        }
        else
        {
            SetInactive();
        }
    }

    [SignalReceiver]
    public void SetActive()
    {
        // Only a change of state touches the animator, so repeated calls do nothing.
        if (!isActive)
        {
            animator.SetBool("IsFiring", true);
            isActive = true;
        }
    }

    [SignalReceiver]
    public void SetInactive()
    {
        if (isActive)
        {
            animator.SetBool("IsFiring", false);
            isActive = false;
        }
    }

    [SignalReceiver]
    public void ToggleActivation()
    {
        SetActive(!isActive);
    }
}
