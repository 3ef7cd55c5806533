using UnityEngine;

/// <summary>
/// Store and provides all vfx presentations available in the game.
/// </summary>
public class VisualEffectIndex : AssetElementIndex
{
    /// <summary>
    /// Defines the name of this index in the Unity resources folder.
    /// </summary>
    public const string IndexName = "VisualEffectIndex";

    // The static instance.
    private static VisualEffectIndex index;

    /// <summary>
    /// Gets the current runtime instance of this class.
    /// </summary>
    public static VisualEffectIndex Index
    {
        // The instance is fetched by IndexName on first access and cached in the static field; the
        // setter replaces or clears that cache.
        get { return GetIndex(ref index, IndexName); }
        set { index = value; }
    }
}
