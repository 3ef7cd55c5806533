/*
 * Abstract asset that keeps a serialized map from asset id to AssetElement, with helpers to add,
 * remove, prune and clear entries. Subclasses reach their instance through GetIndex, which loads
 * it from Resources under the Indexes folder on first use and caches it in a field the caller
 * owns. Entries are keyed by each element's AssetId, and adding an id already present leaves the
 * stored entry as it was.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     ScriptableObject that contains a number of AssetElement
///     to allow spawning game objects providing only
///     the key of an asset.
/// </summary>
public abstract class AssetElementIndex : CustomAsset
{
    /// <summary>
    /// Inside a "Resources" folder
    /// </summary>
    public const string IndexPath = "Indexes";

    [SerializeField]
    private AssetElementDictionary elements;

    /// <summary>
    /// Pass a static cache field by ref: when it is null, Resources.Load is tried at "Indexes/"
    /// plus indexName, and the result, still null if nothing is found there, is written back so
    /// later calls skip the load.
    /// </summary>
    protected static TIndex GetIndex<TIndex>(ref TIndex index, string indexName)
        where TIndex : AssetElementIndex
    {
        if (index == null)
            index = Resources.Load<TIndex>(IndexPath + "/" + indexName);
        return index;
    }

    /// <summary>
    /// True for an index whose map was never filled too, because Values creates an empty map
    /// instead of failing.
    /// </summary>
    public bool Empty
    {
        get { return Values.Count == 0; }
    }

    public AssetElement this[string key]
    {
        // The getter throws KeyNotFoundException for an unknown key, and also when the map was
        // never created; the setter adds or replaces.
        get { return elements[key]; }
        set { elements[key] = value; }
    }

    public AssetElementDictionary Elements
    {
        get { return elements; }
    }

    public ICollection<AssetElement> Values
    {
        get
        {
            return elements.Values;
        }
    }

    /// <summary>
    /// An element whose AssetId is already a key is ignored even if it is a different object, so
    /// the first one stored stays.
    /// </summary>
    public void AddAssetElement(AssetElement element)
    {
        string key = element.AssetId;
        if (!elements.ContainsKey(key))
        {
            elements.Add(key, element);
        }
    }

    public void RemoveAssetElement(AssetElement element)
    {
        string key = element.AssetId;
        if (elements.ContainsKey(key))
        {
            elements.Remove(key);
        }
    }

    /// <summary>
    /// Keys are collected first and removed in a second loop, because changing a Dictionary while
    /// enumerating it throws InvalidOperationException.
    /// </summary>
    public void Clean()
    {
        List<string> keysToRemove = new List<string>();

        foreach (KeyValuePair<string, AssetElement> pair in elements)
        {
            if (pair.Value == null)
            {
                keysToRemove.Add(pair.Key);
            }
        }

        foreach (string key in keysToRemove)
        {
            elements.Remove(key);
        }
    }

    public void Clear()
    {
        elements.Clear();
    }
}
