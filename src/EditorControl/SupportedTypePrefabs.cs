/*
 * Serializable map from supported type to binder, keyed through SupportedTypeComparer after
 * deserialization.
 */
using UnityEngine;

[System.Serializable]
public class SupportedTypePrefabs : UnityDictionary<EditorComponent.SupportedType, SupportedTypeBinder>
{
    protected override void OnDeserialize()
    {
        SetComparer(SupportedTypeComparer.Instance);
    }
}
