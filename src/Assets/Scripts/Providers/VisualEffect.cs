using UnityEngine;

/// <summary>
/// Contains information about a player presentation.
///
/// Physics2D and ComputerVision contains many types of visual presentation the player can interact with.
/// Triggers, Bullets, NPCs,... are all examples of VFX.
/// This class holds all data to create a new presentation when the player interacts with it.
/// </summary>
public class VisualEffect : AssetElement
{
    // The prefab of the new visual presentation.
    [SerializeField]
    private Transform prefab;

    // Determines if the effect will despawn when the animation changes.
    [SerializeField]
    private bool despawnOnAnimChange;

    /// <summary>
    /// Gets the prefab of the new visual presentation.
    /// </summary>
    public Transform Prefab { get { return prefab; } }

    /// <summary>
    /// Gets if the effect will despawn on disable.
    /// </summary>
    public bool DespawnOnDisable { get { return despawnOnDisable; } }

    /// <summary>
    /// Gets if the effect will despawn when the animation changes.
    /// </summary>
    public bool DespawnOnAnimChange { get { return despawnOnAnimChange; } }

    // Determines if the effect will despawn on disabled.
    [SerializeField]
    private bool despawnOnDisable = true;
}
