/*
 * Per-variant spit settings that also drive the aiming preview and the launch. ShowSpitPreview
 * spawns a ProjectilePreview when none is active and gives it a new trajectory equation, then
 * refreshes that equation's start point and velocity every call. LaunchProjectile reuses the same
 * equation, so a preview must have been shown first. HidePreview releases the preview but keeps
 * the equation.
 */
using System;
using UnityEngine;

[Serializable]
public class SpitSettings
{
    public bool usePool;
    public Transform SpitPreviewPrefab;
    public Transform SpitMenuPrefab;
    public Transform Projectile;
    [BitMask(typeof(SpitBehaviour.ReboundType))]
    public SpitBehaviour.ReboundType ReboundOn;
    public int MaxRebound = 2;
    public Vector2 StartOffset;
    public Vector2 StartVelocity;
    public float SpeedModifier = 1;
    public float GravityScale = 1;
    public Vector2 MinForce;
    public Vector2 MaxForce;
    public ExplosionMode Explode;
    public ExplosionAsset Damages;
    public VisualEffect MoveEffect;
    public VisualEffect ExplosionEffect;
    public VisualEffect CollisionEffect;

    private ProjectilePreview preview;
    private Projectile2DEquation equation;

    public void HidePreview()
    {
        if (preview != null)
        {
            preview.Hide();
            preview = null;
        }
    }

    public void LaunchProjectile(Transform parentTransform)
    {
        // Overwrites the shared equation's start point so the projectile starts at the launch
        // transform's offset position.
        equation.StartPosition = parentTransform.position + parentTransform.transform.TransformDirection(StartOffset);
        Transform projectile;

        if (usePool)
        {
            projectile = ComponentSingleton<GamePoolManager>.Instance.Spawn(this.Projectile, null, equation.StartPosition, Quaternion.identity);
        }
        else
        {
            projectile = UnityEngine.Object.Instantiate(this.Projectile, equation.StartPosition, Quaternion.identity);
        }

        // The projectile receives the same equation object the preview used.
        projectile.GetComponent<SpitBehaviour>().Launch(this, equation);
    }

    public void ShowSpitPreview(Character character, Vector2 startVelocity)
    {
        // An inactive preview means it was hidden or despawned, so a new one is spawned with a
        // fresh equation.
        if (preview == null || !preview.gameObject.activeSelf)
        {
            preview = ComponentSingleton<GamePoolManager>.Instance.Spawn(this.SpitPreviewPrefab).GetComponent<ProjectilePreview>();
            equation = preview.Equation = new Projectile2DEquation { SpeedModifier = this.SpeedModifier, GravityScale = this.GravityScale };
        }

        // StartOffset is rotated into the character's space before being added to its position.
        equation.StartPosition = character.transform.position + character.transform.TransformDirection(StartOffset);
        equation.StartVelocity = startVelocity;

        preview.transform.position = character.transform.position;
        preview.Draw();
    }

    private Vector2 GetStartVelocity(Moveable moveable)
    {
        // Facing forward without climbing, or facing back while climbing, keeps StartVelocity;
        // anything else mirrors x, e.g. (4, 6) becomes (-4, 6).
        if (moveable.Orientation == Vector3.forward && moveable.State != MoveableState.Climbing || moveable.Orientation == Vector3.back && moveable.State == MoveableState.Climbing)
        {
            return StartVelocity;
        }
        else
        {
            return new Vector2(-StartVelocity.x, StartVelocity.y);
        }
    }
}
