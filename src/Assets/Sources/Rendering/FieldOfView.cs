/*
 * Draws a field-of-view shape by passing distance, angle and color to its renderer through a
 * property block, and scales the object to fit. It runs in play, preview and edition modes.
 */
using UnityEngine;

public class FieldOfViewRenderer : BaseComponent
{
    public float Distance;
    public float Angle;
    public Color Color;
    public Renderer Renderer;

    MaterialPropertyBlock propertyBlock;

    float previousDistance = -1;
    float previousAngle = -1;
    Color previousColor;

    /// <summary>
    /// Hides the base property so that enabling or disabling also shows or hides the renderer.
    /// </summary>
    new public bool enabled { get { return base.enabled; } set { base.enabled = value; Renderer.enabled = value; } }

    protected override bool OverrideExecutionMode (out Execution.Mode mode)
    {
        mode = Execution.Mode.Play | Execution.Mode.Preview | Execution.Mode.Edition;
        return true;
    }


    protected override void OnCreate ()
    {
        // Starts with a color that differs from Color, like the -1 defaults, so the first Update
        // always applies the values.
        previousColor = new Color(Color.r - 0.2f, Color.g + 0.12f, Color.b + 0.05f);
        propertyBlock = new MaterialPropertyBlock ();
    }

    public void Update ()
	{
        if(!MathHelper.AlmostEquals(previousDistance, Distance, 0.0001f) ||
            !MathHelper.AlmostEquals(previousAngle, Angle, 0.0001f) ||
            previousColor != Color)
        {
            Renderer.GetPropertyBlock( propertyBlock );

            propertyBlock.SetFloat("_Size", Distance );
            propertyBlock.SetFloat("_Angle", Angle );
            propertyBlock.SetColor("_Color", Color );


            var maxSize = Renderer.sharedMaterial.GetFloat("_Thickness");
            // Example: a Distance of 5 and a _Thickness of 0.5 give a uniform scale of 10.5.
            var newScale = Distance * 2 + maxSize;
            transform.localScale = new Vector3(newScale, newScale, newScale );

            Renderer.SetPropertyBlock( propertyBlock );
        }

        previousDistance = Distance;
        previousAngle = Angle;
        previousColor = Color;
    }
}
