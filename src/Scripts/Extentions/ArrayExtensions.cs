/*
 * Helpers for arrays and lists: logging their contents, checking or clamping indices, picking
 * random elements, and growing or shrinking arrays by replacing them through ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class ArrayExtensions
{
    public static void Print<T>(this IEnumerable<T> enumerable, string title = "")
    {
        if (enumerable != null)
        {
            var sb = new StringBuilder();
            foreach (var s in enumerable)
            {
                // Every item, the last one included, is followed by ", ".
                sb.Append(s).Append(", ");
            }

            if (title.IsNullOrEmpty())
            {
                Debug.Log(sb);
            }
            else
            {
                Debug.Log(title + " : " + sb);
            }
        }
    }

    public static bool IsIndexValid<T>(this IList<T> list, int index)
    {
        return index >= 0 && index < list.Count;
    }

    public static int ClampIndex<T>(this IList<T> list, int index)
    {
        // An empty list gives 0 even though that index is not valid; otherwise a count of 3 clamps
        // 5 to 2 and -1 to 0.
        if (list.Count <= 0)
            return 0;

        return Mathf.Clamp(index, 0, list.Count - 1);
    }

    public static void CopyToEnd<T>(this T[] from, ref T[] to)
    {
        if (from.Length == 0)
            return;
        var length = to.Length;
        // A two-item target and a three-item source give five items, with the source at indices 2
        // to 4.
        Array.Resize(ref to, length + from.Length);
        from.CopyTo(to, length);
    }

    public static T GetRandom<T>(this T[] array)
    {
        if (array == null || array.Length == 0)
            return default(T);
        // The integer Random.Range excludes its upper bound, so every index from 0 to Length - 1
        // can be picked.
        var index = UnityEngine.Random.Range(0, array.Length);
        return array[index];
    }

    public static T GetRandom<T>(this List<T> list)
    {
        if (list == null || list.Count <= 0)
            return default(T);
        var index = UnityEngine.Random.Range(0, list.Count);
        return list[index];
    }

    public static T GetRandom<T>(this T[] array, out int index)
    {
        index = -1;
        if (array == null || array.Length == 0)
            return default(T);
        index = UnityEngine.Random.Range(0, array.Length);
        return array[index];
    }

    public static T GetRandom<T>(this List<T> list, out int index)
    {
        index = -1;
        if (list == null || list.Count <= 0)
            return default(T);
        index = UnityEngine.Random.Range(0, list.Count);
        return list[index];
    }

    public static T GetFirst<T>(this T[] array)
    {
        if (array.Length == 0)
            return default(T);
        return array[0];
    }

    public static void Add<T>(ref T[] array, T item)
    {
        // Builds a new array one item longer, so the caller's reference is replaced.
        array = array.Concat(new[] { item }).ToArray();
    }

    public static void Remove<T>(ref T[] array, T item)
    {
        // Only the first match is removed: later items shift left before the array shrinks, and an
        // item not present leaves it unchanged.
        var index = Array.IndexOf(array, item);
        if (index < 0)
            return;
        for (var i = index; i < array.Length - 1; i++)
        {
            array[i] = array[i + 1];
        }
        Array.Resize(ref array, array.Length - 1);
    }

    public static void RemoveAt<T>(ref T[] array, int index)
    {
        for (var i = index; i < array.Length - 1; i++)
        {
            array[i] = array[i + 1];
        }
        Array.Resize(ref array, array.Length - 1);
    }
}
