using UnityEngine;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Preview of a prefab.
/// </summary>
public class ResizeablePreview : BaseComponent
{
    public int Size = 12;
    [SerializeField]
    private tk2dSlicedSprite sprite;
    private Vector2 minSize;

    /// <summary>
    /// Resize the preview, with a bounds given by parameters.
    /// </summary>
    public void Resize(Parameters param = null)
    {
        if (param != null && param.ContainsKey("bounds"))
        {
            Bounds bounds = param.GetValue<Bounds>("bounds");
            Resize(bounds);
        }
    }

    /// <summary>
    /// Resize the preview to fit a bound.
    /// </summary>
    public void Resize(Bounds bounds)
    {
        // Works per axis. Bounds 2 x 0.5 with Size 12 gives 24 x 6, and clamping to minSize 12 x
        // 12 yields 24 x 12. Before Initialize, minSize is zero and nothing is clamped.
        sprite.dimensions = Vector2.Max(
            new Vector2(
                (bounds.max.x - bounds.min.x) * Size,
                (bounds.max.y - bounds.min.y) * Size),
            minSize
        );
    }

    public void Initialize()
    {
        if (CanExecute)
        {
            minSize = new Vector2(Size, Size);
        }
    }
}
