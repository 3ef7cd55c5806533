/*
 * Serializable string-to-AssetElement UnityDictionary whose after-load hook does nothing beyond
 * the base rebuild.
 */
using System;

[Serializable]
public class AssetElementDictionary : UnityDictionary<string, AssetElement>
{
    protected override void OnDeserialize() 
    { }
}
