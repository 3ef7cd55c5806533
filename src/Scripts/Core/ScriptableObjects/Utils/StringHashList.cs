/*
 * Serializable set of strings. A HashSet gives fast membership tests, while a parallel List holds
 * the same items in insertion order for Unity to save. Add and Remove change the list only when
 * the set changed, so duplicates never reach it. Initialize rebuilds the set from the list after
 * loading.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

[System.Serializable]
public class StringHashList : IEnumerable<string>, IInitializable
{
    [SerializeField, HideInInspector]
    List<string> serializedList = new List<string>();

    /// <summary>
    /// Not serialized, so after loading it is empty until Initialize or GetEnumerator rebuilds it;
    /// Contains called before that returns false.
    /// </summary>
    HashSet<string> hashSet = new HashSet<string>();

    public int Count
    {
        get { return serializedList.Count; }
    }

    public bool Add(string item)
    {
        bool result = hashSet.Add(item);

        if (result)
            serializedList.Add(item);

        return result;
    }

    public bool Remove(string item)
    {
        bool result = hashSet.Remove(item);

        if (result)
            serializedList.Remove(item);

        return result;
    }

    public bool Contains(string item)
    {
        return hashSet.Contains(item);
    }

    /// <summary>
    /// True when every stored string is among items, so an empty set is a subset of any array; no
    /// sync check runs first.
    /// </summary>
    public bool IsSubsetOf(params string[] items)
    {
        return hashSet.IsSubsetOf(items);
    }

    public IEnumerator<string> GetEnumerator()
    {
        // Differing counts catch a set left empty after loading, and the set is rebuilt before
        // enumeration.
        if (hashSet.Count != serializedList.Count)
            Initialize();

        return hashSet.GetEnumerator() as IEnumerator<string>;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Initialize()
    {
        hashSet = new HashSet<string>(serializedList);
    }

    /// <summary>
    /// Clears all entries. This Dictionary instance will the be empty.
    /// </summary>
    public void Clear()
    {
        hashSet.Clear();
        serializedList.Clear();
    }
}
