/*
 * Extension methods for Tag flags: tests and edits on plain values go to BitMask as ints and are
 * cast back, while object-level calls go through the object's Tags component, and Component
 * overloads forward to their game object.
 */
using UnityEngine;

public static class TagsExtentions {
    public static bool HasAny(this Tag tags, Tag value) {
        return BitMask.HasAny((int)tags, (int)value);
    }

    public static bool HasAll(this Tag tags, Tag value) {
        return BitMask.HasAll((int)tags, (int)value);
    }

    public static Tag Add(this Tag tags, Tag value) {
        return (Tag)BitMask.Add((int)tags, (int)value);
    }

    public static Tag Remove(this Tag tags, Tag value) {
        return (Tag)BitMask.Remove((int)tags, (int)value);
    }

    /// <summary>
    /// A game object without a Tags component reads as Untagged rather than failing, so tag tests
    /// on it need no null check.
    /// </summary>
    public static Tag GetTags(this GameObject go) {
        var tags = go.GetComponent<Tags>();
        return tags != null ? tags.GetTags() : Tag.Untagged;
    }

    public static Tag GetTags(this Component component) {
        return component.gameObject.GetTags();
    }

    public static bool HasAnyTags(this GameObject go, Tag value) {
        return go.GetTags().HasAny(value);
    }

    public static bool HasAnyTags(this Component component, Tag value) {
        return component.gameObject.HasAnyTags(value);
    }

    public static bool HasAllTags(this GameObject go, Tag value) {
        return go.GetTags().HasAll(value);
    }

    public static void SetTags(this GameObject go, Tag value) {
        GetOrAddTags(go).SetTags(value);
    }

    public static void AddTags(this GameObject go, Tag value) {
        GetOrAddTags(go).AddTags(value);
    }

    public static void AddTags(this Component component, Tag value) {
        component.gameObject.AddTags(value);
    }

    /// <summary>
    /// Unlike SetTags and AddTags, removal never adds a Tags component: without one there are no
    /// tags to remove.
    /// </summary>
    public static void RemoveTags(this GameObject go, Tag value) {
        var tags = go.GetComponent<Tags>();
        if (tags != null) {
            tags.RemoveTags(value);
        }
    }

    public static void RemoveTags(this Component component, Tag value) {
        component.gameObject.RemoveTags(value);
    }

    /// <summary>
    /// Reuses the existing Tags component when there is one, so repeated SetTags or AddTags calls
    /// never add a second one.
    /// </summary>
    private static Tags GetOrAddTags(GameObject go) {
        var tags = go.GetComponent<Tags>();
        return tags != null ? tags : go.AddComponent<Tags>();
    }
}
