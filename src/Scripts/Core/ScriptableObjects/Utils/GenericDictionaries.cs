/*
 * Serializable string-keyed dictionaries for bool, float, int and string values, built on
 * GenericDictionary. GenericDictionary keeps a runtime Dictionary next to two parallel serialized
 * lists of keys and values. Add, Remove and Clear update both, and the runtime Dictionary is
 * rebuilt from the lists on first access or by Initialize. Count reads the key list, so it is
 * correct even before the runtime Dictionary exists.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BoolDictionary : GenericDictionary<string, bool>
{
}

[System.Serializable]
public class FloatDictionary : GenericDictionary<string, float>
{
}

[System.Serializable]
public abstract class GenericDictionary<TKey, TValue> : IGenericDictionary, IInitializable
{
    Dictionary<TKey, TValue> data;
    /// <summary>
    /// All internal access goes through this property, so the first use after loading builds the
    /// Dictionary from the serialized lists.
    /// </summary>
    Dictionary<TKey, TValue> Data
    {
        get
        {
            if (data == null)
                Initialize();
            return data;
        }
    }

    public Dictionary<TKey, TValue>.KeyCollection Keys
    {
        get { return Data.Keys; }
    }

    public Dictionary<TKey, TValue>.ValueCollection Values
    {
        get { return Data.Values; }
    }

    [SerializeField]
    List<TKey> serializedKeys = new List<TKey>();

    [SerializeField]
    List<TValue> serializedValues = new List<TValue>();
    
    public int Count
    {
        get { return serializedKeys.Count; }
    }

    protected GenericDictionary()
    {
    }

    /// <summary>
    /// Copies entry by entry through Add, so the new instance fills its own lists in the source's
    /// enumeration order.
    /// </summary>
    protected GenericDictionary(GenericDictionary<TKey, TValue> otherDictionary)
    {
        Clear();

        foreach (var d in otherDictionary)
            Add(d.Key, d.Value);
    }

    /// <summary>
    /// Works as add-or-replace: an existing key keeps its list position and only its value is
    /// overwritten, while a new key is appended to both lists. This keeps index i of serializedKeys
    /// paired with index i of serializedValues.
    /// </summary>
    public void Add(TKey key, TValue value)
    {
        bool containsKey = Data.ContainsKey(key);

        Data[key] = value;

        if (containsKey)
        {
            var index = serializedKeys.IndexOf(key);

            serializedValues[index] = value;
        }
        else
        {
            serializedKeys.Add(key);
            serializedValues.Add(value);
        }
    }

    /// <summary>
    /// The index is found before the key is removed, so the value at the same position can be
    /// dropped from the parallel list; unknown keys are ignored.
    /// </summary>
    public void Remove(TKey key)
    {
        if (!Data.ContainsKey(key))
            return;

        Data.Remove(key);
        var index = serializedKeys.IndexOf(key);
        serializedKeys.Remove(key);
        serializedValues.RemoveAt(index);
    }

    public bool ContainsKey(TKey item)
    {
        return Data.ContainsKey(item);
    }

    public bool ContainsValue(TValue item)
    {
        return Data.ContainsValue(item);
    }

    /// <summary>
    /// Rebuilds first when the counts differ, e.g. when the serialized lists were changed without
    /// going through these methods.
    /// </summary>
    public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
    {
        if (Data.Count != serializedKeys.Count)
        {
            Initialize();
        }

        return Data.GetEnumerator();
    }

    /// <summary>
    /// Discards the runtime map and refills it pair by pair from the lists; duplicate keys make
    /// Dictionary.Add throw ArgumentException, and a key list longer than the value list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void Initialize()
    {
        data = new Dictionary<TKey, TValue>();

        for (int i = 0; i < serializedKeys.Count; i++)
            Data.Add(serializedKeys[i], serializedValues[i]);
    }

    public TValue this[TKey key]
    {
        get { return Data[key]; }
        // The setter goes through Add so the serialized lists stay in step with the map.
        set { Add(key, value); }
    }

    /// <summary>
    /// Clears all entries. This Dictionary instance will the be empty.
    /// </summary>
    public void Clear()
    {
        Data.Clear();
        serializedKeys.Clear();
        serializedValues.Clear();
    }
}

[System.Serializable]
public class IntDictionary : GenericDictionary<string, int>
{
}

[System.Serializable]
public class StringDictionary : GenericDictionary<string, string>
{
}
