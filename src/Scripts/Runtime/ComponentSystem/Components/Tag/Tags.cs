/*
 * Stores a Tag value on a GameObject and offers set, add, remove and query operations on it,
 * handing the bit logic to the Tag type. The static finders scan every active Tags component with
 * FindObjectsOfType and keep the objects whose tags match all, or any, of the given tags. The
 * single-object variants return the first match or null.
 */
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public sealed class Tags : BaseComponent, IHideInInspector {
    [SerializeField]
    private Tag tags;

    public void HideInspector() {
        hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
    }

    public bool HasAllTags(Tag tg) {
        return tags.HasAll(tg);
    }

    public bool HasAnyTags(Tag tg) {
        return tags.HasAny(tg);
    }

    /// <summary>
    /// Replaces the whole value, whereas AddTags and RemoveTags combine the argument with what is
    /// already stored.
    /// </summary>
    public void SetTags(Tag tg) {
        tags = tg;
    }

    public void AddTags(Tag tg) {
        tags = tags.Add(tg);
    }

    public void RemoveTags(Tag tg) {
        tags = tags.Remove(tg);
    }

    public Tag GetTags() {
        return tags;
    }

    public static List<GameObject> FindGameObjectsWithAllTags(Tag tags) {
        var tagsComponent = FindObjectsOfType(typeof(Tags));
        // Capacity equals the number of components found, the most matches there can be.
        var gameObjectsWithAllTags = new List<GameObject>(tagsComponent.Length);

        foreach (Tags tag in tagsComponent) {
            var gameObject = tag.gameObject;
            if (gameObject.HasAllTags(tags)) {
                gameObjectsWithAllTags.Add(gameObject);
            }
        }
        return gameObjectsWithAllTags;
    }

    public static GameObject FindGameObjectWithAllTags(Tag tags) {
        var gameObjects = FindGameObjectsWithAllTags(tags);
        // Builds the full list before taking its first element, so every Tags component is checked
        // even when the first one matches; returns null when none match.
        return gameObjects.Count > 0 ? gameObjects[0] : null;
    }

    public static List<GameObject> FindGameObjectsWithAnyTags(Tag tags) {
        var tagsComponent = FindObjectsOfType(typeof(Tags));
        var gameObjectsWithAnyTags = new List<GameObject>(tagsComponent.Length);

        foreach (Tags tag in tagsComponent) {
            var gameObject = tag.gameObject;
            if (gameObject.HasAnyTags(tags)) {
                gameObjectsWithAnyTags.Add(gameObject);
            }
        }
        return gameObjectsWithAnyTags;
    }

    public static GameObject FindGameObjectWithAnyTags(Tag tags) {
        var gameObjects = FindGameObjectsWithAnyTags(tags);
        return gameObjects.Count > 0 ? gameObjects[0] : null;
    }
}
