using UnityEngine;

/// <summary>
///     Base class of the game's own assets (configurations, indexes, asset objects).
/// </summary>
public abstract class CustomAsset : ScriptableObject
{
}
