/*
 * Sizes a tiled floor sprite to a bounds area scaled by Size, with a minimum of Size by Size. It
 * spawns break or walk effects one unit apart across the sprite's width. The bounds can come
 * directly or from a Parameters entry named "bounds". Destroy hides the renderer and despawns the
 * pooled transforms in particles.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreakableFloorAnimationController : BaseComponent
{
    [SerializeField] protected tk2dTiledSprite TiledSprite;

    [SerializeField] VisualEffect breakEffect;
    [SerializeField] VisualEffect walkEffect;

    public int Size = 12;

    Vector2 minSize;

    protected override void OnAwake()
    {
        // minSize is only set when CanExecute holds; otherwise it stays zero and the clamp in
        // Resize allows any size.
        if (CanExecute) minSize = new Vector2(Size, Size);
    }

    public void Resize (Bounds bounds)
    {
        // With bounds of 3 by 0.5 and Size 12, this gives (36, 6), clamped to (36, 12), and then
        // the sprite is shown.
        TiledSprite.dimensions = Vector2.Max(
            new Vector2((bounds.max.x - bounds.min.x) * Size, (bounds.max.y - bounds.min.y) * Size), minSize);
        TiledSprite.gameObject.SetActive(true);
    }

    public void ShowBreakEffect()
    {
        // With a width of 36 and Size 12, max = 36 / 12 / 2 + 0.5 = 2. The loop runs f = -1, 0 and
        // 1, placing three effects centred on the transform.
        float max = TiledSprite.dimensions.x / (float)Size / 2.0f + 0.5f;
        for (float f = -max + 1; f < max; f++)
            EffectManager.Instance.PlayEffect(breakEffect, transform, new Vector3 (f,0,0));
    }

    public void ShowWalkEffect()
    {
        float max = TiledSprite.dimensions.x / (float)Size / 2.0f + 0.5f;
        for (float f = -max + 1; f < max; f++)
            EffectManager.Instance.PlayEffect(walkEffect, transform, new Vector3(f, 0, 0));
    }

    public void Resize(Parameters param = null)
    {
        // A null param or a missing "bounds" key leaves the sprite unchanged.
        if (param != null && param.ContainsKey("bounds")) {
            Bounds bounds = param.GetValue<Bounds>("bounds");
            Resize(bounds);
        }
    }

    List<Transform> particles = new List<Transform>();

    public void Destroy()
    {
        // Only the renderer is turned off; the GameObject stays alive while the tracked pooled
        // transforms are despawned.
        TiledSprite.GetComponent<Renderer>().enabled = false;
        
        for(int i = 0; i < particles.Count; ++i)
            GamePoolManager.Instance.Despawn(particles[i]);
    }
}
