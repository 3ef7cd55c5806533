/*
 * Dictionary wrapper that Unity can serialize. The live entries sit in a non-serialized
 * Dictionary, and the serialization callbacks copy them to two parallel arrays before saving and
 * back after loading. The inner Dictionary is created lazily, and most reads on a never-filled
 * instance return empty, zero or false instead of failing. After loading, the arrays are set to
 * null, leaving the Dictionary as the only copy until the next save.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq; 
using System.Reflection;
using UnityEngine;

public abstract class DrawableDictionary
{
    [SerializeField]
    protected string KeyType;
}

[System.Serializable]
public abstract class UnityDictionary<TKey, TValue> : DrawableDictionary, IDictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    /// <summary>
    /// Null means empty; each member below checks for that before using it.
    /// </summary>
    [System.NonSerialized]
    private Dictionary<TKey, TValue> dict;

    [SerializeField]
    private TKey[] keys;

    [SerializeField]
    private TValue[] values;

    #region Serialization

    protected abstract void OnDeserialize();

    #endregion

    #region IDictionary<TKey,TValue>

    /// <summary>
    /// Reports 0 without creating the map.
    /// </summary>
    public int Count
    {
        get { return dict == null ? 0 : dict.Count; }
    }

    /// <summary>
    /// Unlike the indexer setter, this throws ArgumentException when the key already exists.
    /// </summary>
    public void Add(TKey key, TValue value)
    {
        if (dict == null)
            dict = new Dictionary<TKey, TValue> ();
        dict.Add(key, value); 
    }

    public bool ContainsKey(TKey key)
    {
        if (dict == null)
            return false;
        return dict.ContainsKey(key);
    }

    public ICollection<TKey> Keys
    {
        get
        {
            if (dict == null)
                dict = new Dictionary<TKey, TValue>();
            return dict.Keys;
        }
    }

    /// <summary>
    /// No null check here, so on an instance whose map was never created this throws
    /// NullReferenceException.
    /// </summary>
    public IEqualityComparer<TKey> Comparer
    {
        get { return dict.Comparer; }
    }

    public bool Remove(TKey key)
    {
        if (dict == null)
            return false;
        return dict.Remove(key);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        if (dict == null)
        {
            value = default(TValue);
            return false;
        }
        return dict.TryGetValue(key, out value);
    }

    public ICollection<TValue> Values
    {
        get
        {
            if (dict == null)
                dict = new Dictionary<TKey, TValue>();
            return dict.Values;
        }
    }

    /// <summary>
    /// The getter throws KeyNotFoundException both when the map does not exist and when the key is
    /// absent; the setter creates the map if needed and adds or replaces.
    /// </summary>
    public TValue this[TKey key]
    {
        get
        {
            if (dict == null)
                throw new KeyNotFoundException();
            return dict[key];
        }
        set
        {
            if (dict == null)
                dict = new Dictionary<TKey, TValue>();
            dict[key] = value;
        }
    }

    #endregion

    #region IDictionary<TKey,TValue> boilerplate

    /// <summary>
    /// Clears in place; a null map stays null, which every member treats as empty.
    /// </summary>
    public void Clear()
    {
        if (dict != null)
            dict.Clear();
    }

    void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
    {
        if (dict == null)
            dict = new Dictionary<TKey, TValue>();
        (dict as ICollection<KeyValuePair<TKey, TValue>>).Add(item);
    }

    bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
    {
        if (dict == null)
            return false;
        return (dict as ICollection<KeyValuePair<TKey, TValue>>).Contains(item);
    }

    void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        if (dict == null)
            return;
        (dict as ICollection<KeyValuePair<TKey, TValue>>).CopyTo(array, arrayIndex);
    }

    bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
    {
        if (dict == null)
            return false;
        return (dict as ICollection<KeyValuePair<TKey, TValue>>).Remove(item);
    }

    bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
    {
        get { return false; }
    }

    /// <summary>
    /// Returns the enumerator of a fresh empty Dictionary when no map exists, so foreach works on
    /// an unused instance.
    /// </summary>
    public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
    {
        if (dict == null)
            return new Dictionary<TKey, TValue>().GetEnumerator();
        return dict.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        if (dict == null)
        {
            return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
        }

        return (dict as IEnumerable).GetEnumerator();
    }

    IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
    {
        if (dict == null)
        {
            return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
        }

        return (dict as IEnumerable<KeyValuePair<TKey, TValue>>).GetEnumerator();
    }

    #endregion

    #region ISerializationCallbackReceiver

    /// <summary>
    /// Rebuilds the map from the saved arrays, reusing an existing Dictionary when there is one.
    /// Missing values become default(TValue), e.g. keys [a, b, c] with values [1, 2] gives c mapped
    /// to 0 for ints. Duplicate keys do not throw, because the indexer assignment lets the later
    /// value win.
    /// </summary>
    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        // Both arrays are null when the map was empty at save time, and then dict is left as it
        // was.
        if (keys != null && values != null)
        {
            if (dict == null)
                dict = new Dictionary<TKey, TValue>(keys.Length);
            else 
                dict.Clear();

            for (var i = 0; i < keys.Length; i++)
            {
                if (i < values.Length)
                {
                    dict[keys[i]] = values[i];
                }
                else
                {
                    dict[keys[i]] = default(TValue);
                }
            }
        }

        // The subclass hook runs after the map is filled, so it can adjust it, for example through
        // SetComparer.
        OnDeserialize();

        // The arrays are dropped after use, and OnBeforeSerialize builds new ones from the map at
        // the next save.
        keys = null;
        values = null;
    }

    /// <summary>
    /// Copies the current entries into a new Dictionary that uses the given comparer; keys that
    /// become equal under it make the copy throw ArgumentException, e.g. "A" and "a" with a
    /// case-insensitive comparer.
    /// </summary>
    protected void SetComparer(IEqualityComparer<TKey> comparer)
    {
        if (dict == null)
            dict = new Dictionary<TKey, TValue>();
        dict = new Dictionary<TKey, TValue>(dict, comparer);
    }

    /// <summary>
    /// Snapshots the map into fresh arrays in enumeration order, with keys[i] paired to values[i];
    /// a missing or empty map is saved as null arrays.
    /// </summary>
    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        if (dict == null || dict.Count == 0)
        {
            keys = null;
            values = null;
        }
        else
        {
            int count = dict.Count;
            keys = new TKey[count];
            values = new TValue[count];

            var en = dict.GetEnumerator();
            int i = 0;
            while (en.MoveNext())
            {
                keys[i] = en.Current.Key;
                values[i] = en.Current.Value;
                i++;
            }
        }
    }

    #endregion
}
