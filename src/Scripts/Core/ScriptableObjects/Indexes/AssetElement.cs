using System;
using UnityEngine;

/// <summary>
///     An asset kept in an <see cref="AssetElementIndex"/> under a unique id.
/// </summary>
public abstract class AssetElement : CustomAsset
{
    [SerializeField]
    private string assetId;

    /// <summary>
    ///     Unique id of the asset, created the first time it is asked.
    /// </summary>
    public string AssetId
    {
        get
        {
            if (string.IsNullOrEmpty(assetId))
            {
                assetId = Guid.NewGuid().ToString();
            }
            return assetId;
        }
    }
}
