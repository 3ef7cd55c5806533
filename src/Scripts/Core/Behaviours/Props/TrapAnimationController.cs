/*
 * Animates a trap from a shared trigger asset. It builds four clip sets (activate, deactivate,
 * active and inactive) and chains each transition clip into its looping state when the transition
 * ends. Up to three animators are driven: the main one for a single sprite, a tiled one for the
 * center and a sliced one for the sides. Each play call starts every animator that exists, is
 * active in the hierarchy and has a clip. For resizable traps, Resize chooses which sprites to
 * show from the bounds width times Density, sizes them, then replays the current active or
 * inactive state.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

/// <summary>
/// Behaviour animator for traps according to the scriptable asset.
/// </summary>
public class TrapAnimationController : BaseAnimationController
{
    /// <summary>
    /// Which mode to render the trap.
    /// </summary>
    public TrapRenderMode RenderMode = TrapRenderMode.SlicedAndTiled;

    /// <summary>
    /// Size of scaled sprites in pixel.
    /// </summary>
    [FormerlySerializedAs("Size")]
    public int Density = 12;

    /// <summary>
    /// Whether or not this trap can be resized.
    /// </summary>
    [ReadOnly]
    public bool Resizable = false;

    [SerializeField]
    private SpriteAnimator tiledAnimator;

    [SerializeField]
    private SpriteAnimator slicedAnimator;

    /// <summary>
    /// Used to know if the trap is in an active or inactive state.
    /// </summary>
    [SerializeField]
    public IActivable Trap;

    protected tk2dSlicedSprite Sprite;

    /// <summary>
    /// Tiled sprite if the mode is set to <see cref="TrapRenderMode.Tiled"/>
    /// </summary>
    protected tk2dTiledSprite TiledSprite;

    /// <summary>
    /// Sliced sprite if the mode is set to <see cref="TrapRenderMode.Sliced"/>
    /// </summary>
    protected tk2dSlicedSprite SlicedSprite;

    /// <summary>
    /// Animation handling the trap activation.
    /// </summary>
    protected TrapClips ActivateClip;

    /// <summary>
    /// Animation handling the trap de-activation.
    /// </summary>
    protected TrapClips DeactivateClip;

    /// <summary>
    /// Animation handling the trap "forever" activation.
    /// </summary>
    protected TrapClips ActiveClip;
    
    /// <summary>
    /// Animation handling the trap "forever" de-activation.
    /// </summary>
    protected TrapClips InactiveClip;

    public TriggerAsset SharedAsset { get; set; }

    public SpriteAnimator TiledAnimator { get { return tiledAnimator; } }
    public SpriteAnimator SlicedAnimator { get { return slicedAnimator; } }


    protected override void OnCreate()
    {
        base.OnCreate();

        // The cast leaves Sprite null when the main sprite is not sliced; the None case and the
        // narrow cases of Resize rely on it.
        Sprite = Animator.Sprite as tk2dSlicedSprite;

        if (tiledAnimator != null)
        {
            TiledSprite = tiledAnimator.Sprite as tk2dTiledSprite;
        }
        if (slicedAnimator != null)
        {
            SlicedSprite = slicedAnimator.Sprite as tk2dSlicedSprite;
        }
    }

    private void Start()
    {
        PlayActiveState();
    }

    public override void Initialize()
    {
        base.Initialize();

        // Clips and end events are set up only when CanExecute holds; otherwise the clip fields
        // stay null and all four Play methods do nothing.
        if (CanExecute)
        {    
            // Load animations
            Animator.Library = AnimationLibrary;
            if (slicedAnimator != null)
            {
                slicedAnimator.Library = AnimationLibrary;
            }
            if (tiledAnimator != null)
            {
                tiledAnimator.Library = AnimationLibrary;
            }

            // Each set looks up the asset's clip name and, for resizable traps, the same name with
            // _center and _sides suffixes.
            ActivateClip = TrapClips.Create(this, SharedAsset.ActivateAnimation, Resizable);
            DeactivateClip = TrapClips.Create(this, SharedAsset.DeactivateAnimation, Resizable);
            ActiveClip = TrapClips.Create(this, SharedAsset.ActiveAnimation, Resizable);
            InactiveClip = TrapClips.Create(this, SharedAsset.InactiveAnimation, Resizable);
            
            // Register events
            if (Resizable)
            {
                // These chains are registered only for resizable traps, because non-resizable clip
                // sets leave Center and Sides null.
                EventHandler.RegisterEndEvent(ActivateClip.Center, () => Play(ActiveClip.Center));
                EventHandler.RegisterEndEvent(DeactivateClip.Center, () => Play(InactiveClip.Center));

                EventHandler.RegisterEndEvent(ActivateClip.Sides, () => Play(ActiveClip.Sides));
                EventHandler.RegisterEndEvent(DeactivateClip.Sides, () => Play(InactiveClip.Sides));
            }

            // Registered for every trap: when the single activate clip finishes the looping active
            // clip takes over, and likewise for deactivation.
            EventHandler.RegisterEndEvent(ActivateClip.Single, () => Play(ActiveClip.Single));
            EventHandler.RegisterEndEvent(DeactivateClip.Single, () => Play(InactiveClip.Single));
        }
    }
    
    public void PlayActivation()
    {
        if (ActivateClip != null)
        {
            PlaySingle(ActivateClip);
            PlayCenter(ActivateClip);
            PlaySides(ActivateClip);
        }
    }

    public void PlayDeactivation()
    {
        if (DeactivateClip != null)
        {
            PlaySingle(DeactivateClip);
            PlayCenter(DeactivateClip);
            PlaySides(DeactivateClip);
        }
    }

    public void PlayActive()
    {
        if (ActiveClip != null)
        {
            PlaySingle(ActiveClip);
            PlayCenter(ActiveClip);
            PlaySides(ActiveClip);
        }
    }

    public void PlayInactive()
    {
        if (InactiveClip != null)
        {
            PlaySingle(InactiveClip);
            PlayCenter(InactiveClip);
            PlaySides(InactiveClip);
        }
    }

    protected void PlayActiveState()
    {
        // A trap with no IActivable reference is treated as active.
        if (Trap == null || Trap.IsActive)
        {
            PlayActive();
        }
        else
        {
            PlayInactive();
        }
    }

    private void PlaySingle(TrapClips clips)
    {
        var clip = clips.Single;

        // Objects that are inactive in the hierarchy are skipped, which matters after Resize has
        // hidden the ones the chosen mode does not use.
        if (clip != null && Animator.gameObject.activeInHierarchy)
        {
            ForcePlay(clip);
        }
    }

    private void PlayCenter(TrapClips clips)
    {
        if (tiledAnimator != null && tiledAnimator.gameObject.activeInHierarchy && clips.Center != null)
        {
            ForcePlay(clips.Center, tiledAnimator);
        }
    }

    private void PlaySides(TrapClips clips)
    {
        if (slicedAnimator != null && slicedAnimator.gameObject.activeInHierarchy && clips.Sides != null)
        {
            ForcePlay(clips.Sides, slicedAnimator);

        }
    }

    public void Resize(Bounds bounds)
    {
        if (Resizable)
        {
            // All three sprite objects are hidden first, then only those the mode needs are shown
            // again; this relies on OnCreate having found both the sliced and the tiled sprite.
            SlicedSprite.gameObject.SetActive(false);
            TiledSprite.gameObject.SetActive(false);
            Animator.gameObject.SetActive(false);

            // Converts world size to pixels; for example, a 3 by 1 bound with the default Density
            // of 12 gives 36 by 12.
            var boundSize = bounds.size * Density;

            switch (RenderMode)
            {
                case TrapRenderMode.None:
                {
                    Sprite.gameObject.SetActive(true);

                    Sprite.dimensions = boundSize;

                    break;
                }

                case TrapRenderMode.Tiled:
                {
                    TiledSprite.gameObject.SetActive(true);

                    TiledSprite.dimensions = boundSize;

                    break;
                }

                case TrapRenderMode.Sliced:
                {
                    // Equivalent to a width above one unit: with Density 12, a width of 1 (12
                    // pixels) uses the plain Sprite and 1.5 (18 pixels) uses the sliced one.
                    if (bounds.size.x * Density > Density)
                    {
                        SlicedSprite.gameObject.SetActive(true);

                        SlicedSprite.dimensions = boundSize;
                    }
                    else
                    {
                        Sprite.gameObject.SetActive(true);

                        Sprite.dimensions = boundSize;
                    }

                    break;
                }

                case TrapRenderMode.SlicedAndTiled:
                {
                    // Exactly two units wide (24 pixels at Density 12) shows only the sliced
                    // sprite; the tolerance absorbs float error.
                    if (MathHelper.AlmostEquals(boundSize.x, Density * 2, 0.0001f))
                    {
                        SlicedSprite.gameObject.SetActive(true);

                        SlicedSprite.dimensions = bounds.size * Density;
                    }
                    else if (boundSize.x > Density * 2)
                    {
                        // Wider than two units, the sliced sprite spans the full width and the
                        // tiled center is two units narrower; for example, a width of 5 at Density
                        // 12 gives 60 pixels sliced and 36 tiled.
                        TiledSprite.gameObject.SetActive(true);
                        SlicedSprite.gameObject.SetActive(true);

                        TiledSprite.dimensions = new Vector2(boundSize.x - Density * 2, boundSize.y);
                        SlicedSprite.dimensions = boundSize;
                    }
                    else
                    {
                        // Anything narrower than two units falls back to the plain Sprite.
                        Sprite.gameObject.SetActive(true);

                        Sprite.dimensions = boundSize;
                    }

                    break;
                }
            }

            // Replaying the state starts clips on the newly shown objects, since the play helpers
            // skip inactive ones.
            PlayActiveState();
        }
    }

    public void Resize(Parameters param = null)
    {
        // A parameter-based resize needs a "bounds" entry; without one, nothing changes.
        if (Resizable && param != null && param.ContainsKey("bounds"))
        {
            Bounds bounds = param.GetValue<Bounds>("bounds");

            Resize(bounds);
        }
    }

    protected class TrapClips
    {
        public tk2dSpriteAnimationClip Single { get; private set; }
        public tk2dSpriteAnimationClip Center { get; private set; }
        public tk2dSpriteAnimationClip Sides { get; private set; }

        public bool Resizable = false;

        public static TrapClips Create(TrapAnimationController controller, string name, bool resizable)
        {
            // Single always comes from the base name; Center and Sides stay null unless the trap
            // is resizable.
            var trapClips = new TrapClips() { Resizable = resizable, Single = controller.GetAnimationClip(name) };

            if (trapClips.Resizable)
            {
                trapClips.Center = controller.GetAnimationClip(name + "_center");
                trapClips.Sides = controller.GetAnimationClip(name + "_sides");

                // A missing suffixed clip falls back to the single clip, so a resizable trap still
                // animates with only its base clips.
                if (trapClips.Center == null)
                {
                    trapClips.Center = trapClips.Single;
                }

                if (trapClips.Sides == null)
                {
                    trapClips.Sides = trapClips.Single;
                }
            }

            return trapClips;
        }
    }
}
