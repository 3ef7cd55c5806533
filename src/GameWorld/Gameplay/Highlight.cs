/*
 * Caches the renderer's original material color on awake, plus a copy with R, G and B doubled and
 * alpha kept. HighlightSprite and ResetColor swap between the two colors, and both do nothing when
 * the object has no Renderer.
 */
using UnityEngine;

public class Highlight : BaseComponent
{
    private Color defaultColor;
    private Color highlighted;

    private const float HighlightMult = 2f;

    private new Renderer renderer;

    protected override void OnAwake()
    {
        renderer = GetComponent<Renderer>();

        if (renderer != null)
        {
            defaultColor = renderer.material.color;
            // For example, (0.3, 0.4, 0.6, 1) becomes (0.6, 0.8, 1.2, 1); this code does not clamp
            // channels above 1.
            highlighted = new Color(
                defaultColor.r * HighlightMult,
                defaultColor.g * HighlightMult,
                defaultColor.b * HighlightMult,
                defaultColor.a);
        }
    }

    public void HighlightSprite()
    {
        if (renderer != null)
        {
            renderer.material.color = highlighted;
        }
    }

    public void ResetColor()
    {
        if (renderer != null)
        {
            renderer.material.color = defaultColor;
        }
    }
}
