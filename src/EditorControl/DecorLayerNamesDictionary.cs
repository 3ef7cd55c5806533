/*
 * Serializable map from decor layer type to name, keyed through DecorSystemLayerComparer after
 * deserialization.
 */
using UnityEngine;

[System.Serializable]
public class DecorLayerNamesDictionary : UnityDictionary<DecorSystemLayer.LayerType, string>
{
    protected override void OnDeserialize()
    {
        SetComparer(DecorSystemLayerComparer.Instance);
    }
}
