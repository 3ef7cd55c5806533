/*
 * Memoizes component lookups per GameObject, misses included, so each object is searched at most
 * once per dictionary until Remove, Clear or Clean drops its entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ComponentCache<TComp> where TComp : Component
{
    /// <summary>
    /// Static fields of a generic class exist once per TComp, so every ComponentCache of the same
    /// component type shares these entries.
    /// </summary>
    private static readonly Dictionary<GameObject, TComp> CachedComponents = new Dictionary<GameObject, TComp>();
    private static readonly Dictionary<GameObject, TComp> CachedChildComponents = new Dictionary<GameObject, TComp>();
    
    public bool GetComponent(GameObject go, out TComp component)
    {
        if (go == null)
        {
            component = null;
            return false;
        }

        if (!CachedComponents.TryGetValue(go, out component))
        {
            component = go.GetComponent<TComp>();
            // A null result is cached too, so a component added later is not seen until the entry
            // is removed.
            CachedComponents[go] = component;
        }

        return component != null;
    }

    public bool GetComponentSafe(GameObject go, out TComp component)
    {
        if (go == null)
        {
            component = null;
            return false;
        }

        // Shares the dictionary with GetComponent, so an entry already cached, even null, is
        // returned without adding a component.
        if (!CachedComponents.TryGetValue(go, out component))
        {
            component = go.GetComponentSafe<TComp>();
            CachedComponents[go] = component;
        }

        return component != null;
    }

    public bool GetComponentInChildren(GameObject go, out TComp component)
    {
        if (go == null)
        {
            component = null;
            return false;
        }

        if (!CachedChildComponents.TryGetValue(go, out component))
        {
            component = go.GetComponentInChildren<TComp>();
            CachedChildComponents[go] = component;
        }

        return component != null;
    }

    public void Clear()
    {
        CachedComponents.Clear();
        CachedChildComponents.Clear();
    }

    public void Clean()
    {
        // Unity's == treats a destroyed GameObject as null; matches are copied to an array first
        // because removing from a dictionary while enumerating it throws.
        foreach (var c in (from pair in CachedComponents where pair.Key == null select pair).ToArray())
        {
            CachedComponents.Remove(c.Key);
        }
        foreach (var c in (from pair in CachedChildComponents where pair.Key == null select pair).ToArray())
        {
            CachedChildComponents.Remove(c.Key);
        }
    }

    public void Remove(GameObject go)
    {
        CachedComponents.Remove(go);
        CachedChildComponents.Remove(go);
    }
}
