/*
 * Sets up a decor object: gives an animation controller, if one exists, its animation library and
 * this asset, and gives a sound player its sound when sounds are on.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class DecorAsset : CustomAssetObject
{
    [Group("Animations")]
    public tk2dSpriteAnimation Animation;

    /// <summary>
    /// FormerlySerializedAs loads data saved under the older name into this field; the next field
    /// does the same for its own older name.
    /// </summary>
    [FormerlySerializedAs("ActiveAnimation"), ClipChooser(nameof(Animation)), Group("Animations")]
    public string ActivateAnimation;

    [FormerlySerializedAs("InactiveAnimation"), ClipChooser(nameof(Animation)), Group("Animations")]
    public string DeactivateAnimation;

    [Group("Animations")]
    public bool UseStaticAnimation;

    [ClipChooser(nameof(Animation)), Group("Animations")]
    public string ActiveAnimation;

    [ClipChooser(nameof(Animation)), Group("Animations")]
    public string InactiveAnimation;

    [Group("Sound")]
    public bool playSounds;

    [Group("Sound")]
    public FMODAsset sound;

    /// <inheritdoc/>
    public override void LoadFromAsset(GameObject gameObject)
    {
        base.LoadFromAsset(gameObject);
        var animationController = gameObject.GetComponentInChildren<ActivableAnimationController>();

        // The controller is optional; without one, the animation fields are not used here.
        if (animationController != null)
        {
            animationController.DefaultAnimationLibrary = Animation;
            // The controller gets this asset and its library before Initialize, so it sets itself
            // up with them.
            animationController.SharedAsset = this;
            animationController.Initialize();
        }

        // The sound is assigned only when playSounds is set and a SoundEventPlayer child exists;
        // otherwise the player keeps its prefab sound.
        if (playSounds)
        {
            var player = gameObject.GetComponentInChildren<SoundEventPlayer>();

            if (player != null)
            {
                player.Sound = sound;
            }
        }
    }
}
