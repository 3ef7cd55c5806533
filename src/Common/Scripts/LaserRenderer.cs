/*
 * Draws a laser beam by stretching the object along its local Y axis to Distance and tinting its
 * renderer with Color through a MaterialPropertyBlock. The update runs in play, preview and edit
 * modes, but only when either value changes.
 */
using UnityEngine;

public class LaserRenderer : BaseComponent
{
    public float Distance;
    public Color Color;
    public Renderer Renderer;
    private MaterialPropertyBlock propertyBlock;

    /// <summary>
    /// Starting at -1 makes the first Update apply the values for any distance not close to -1.
    /// </summary>
    private float previousDistance = -1;
    private Color previousColor = new Color(1, 0, 0, 1);

    /// <summary>
    /// Hides the base property so that toggling the laser also toggles its renderer; code that
    /// holds a base-typed reference bypasses this.
    /// </summary>
    public new bool enabled {
        get => base.enabled;
        set
        {
            base.enabled = value;
            Renderer.enabled = value;
        }
    }

    protected override bool OverrideExecutionMode(out Execution.Mode mode)
    {
        mode = Execution.Mode.Play | Execution.Mode.Preview | Execution.Mode.Edition;
        return true;
    }

    protected override void OnCreate()
    {
        propertyBlock = new MaterialPropertyBlock();
    }

    public void Update()
    {
        if (!MathHelper.AlmostEquals(previousDistance, Distance, 0.0001f) || previousColor != Color)
        {
            Renderer.GetPropertyBlock(propertyBlock);
            propertyBlock.SetColor("_Color", Color);
            transform.localScale = new Vector3(1.0f, Distance, 1.0f);
            Renderer.SetPropertyBlock(propertyBlock);
        }

        previousDistance = Distance;
        previousColor = Color;
    }
}
