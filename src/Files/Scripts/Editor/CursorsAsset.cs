/*
 * Asset mapping cursor types to textures. Deserializing records CursorType's assembly-qualified
 * name as the key type.
 */
using UnityEngine;

public class CursorsAsset : ScriptableObject
{
    public CursorpriteDictionary Cursors;
}

[System.Serializable]
public class CursorpriteDictionary : UnityDictionary<CursorType, Texture2D>
{
    protected override void OnDeserialize()
    {
        KeyType = typeof(CursorType).AssemblyQualifiedName;
    }
}
