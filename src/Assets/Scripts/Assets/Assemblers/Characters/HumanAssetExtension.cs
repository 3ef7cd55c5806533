/*
 * Serializable string-to-GameObject dictionary, with an empty deserialize hook.
 */
using UnityEngine;

[System.Serializable]
public class StringGameObjectDictionary : UnityDictionary<string, GameObject>
{
    protected override void OnDeserialize() { }
}
