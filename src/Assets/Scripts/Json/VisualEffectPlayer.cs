using UnityEngine;

/// <summary>
/// Plays a VFX in a determined position.
/// </summary>
public class VisualEffectPlayer : BaseComponent
{
    // The vfx to play.
    [SerializeField]
    private VisualEffect effect;

    // Determines if the vfx will play automaticaly when this component starts.
    [SerializeField]
    private bool playAutomaticaly = false;

    // Determines if the vfx will move with this transform.
    [SerializeField]
    private bool attach = false;

    #region Unity Method

    private void Start()
    {
        if (playAutomaticaly == true)
        {
            // When the effect plays automatically, the position used is the one this transform has
            // at Start.
            Play(transform.position);
        }
    }

    #endregion Unity Method

    /// <summary>
    /// Play the desired VFX.
    /// </summary>
    /// <param name="position">The position to play.</param>
    public void Play(Vector3 position)
    {
        // When attached, this transform is passed as the effect's parent so the effect follows it.
        ComponentSingleton<EffectManager>.Instance.PlayEffect(effect, attach ? transform : null, position);
    }
}
