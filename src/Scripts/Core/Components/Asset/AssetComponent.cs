using UnityEngine;

/// <summary>
///     Helper class that provides a simple access to a
///     scriptable object asset that defines general properties
///     for the given game object.
/// </summary>
[SelectionBase]
public class AssetComponent : BaseComponent
{
    [HideInInspector]
    public CustomAssetObject Asset;

    public void ReloadFromAsset()
    {
        // Does nothing without an asset or outside play mode, so edit-mode calls leave the object
        // untouched.
        if (Asset != null && Application.isPlaying)
        {
            Asset.LoadFromAsset(gameObject);
        }
    }
}
