/*
 * Serializable map from tile layer type to name, keyed through TileSystemLayerComparer after
 * deserialization.
 */
using UnityEngine;

[System.Serializable]
public class TileLayerNamesDictionary : UnityDictionary<TileSystemLayer.LayerType, string>
{
    protected override void OnDeserialize()
    {
        SetComparer(TileSystemLayerComparer.Instance);
    }
}
