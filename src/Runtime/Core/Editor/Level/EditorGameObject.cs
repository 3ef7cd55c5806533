/*
 * Wraps a GameObject for editor use, with its name, optional identifier and a list of
 * EditorComponent wrappers built from its components. FromGameObject caches one wrapper per
 * GameObject in a static index, so repeated calls share the same instance. Entries whose wrapper
 * is null are pruned on each scene load.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class EditorGameObject
{
    public GameObject GameObject { get; private set; }
    public bool Visible;
    public string Name;
    public int? Identifier;
    public ObjectSettings ObjectSettings { get; private set; }

    /// <summary>
    /// Shared across all instances; it is only added to in FromGameObject.
    /// </summary>
    private static readonly Dictionary<GameObject, EditorGameObject> EditorGameObjectIndex = new Dictionary<GameObject, EditorGameObject>();

    static EditorGameObject()
    {
        // Hooks pruning into every scene load once, when the type is first used.
        SceneLoader.OnLoadScene += Clean;
    }

    private static void Clean()
    {
        // ToList copies the matches first, so removing entries does not alter the dictionary while
        // it is being enumerated.
        foreach (var pair in EditorGameObjectIndex.Where(pair => pair.Value == null).ToList())
        {
            EditorGameObjectIndex.Remove(pair.Key);
        }
    }

    public EditorGameObject(GameObject go, string name)
    {
        GameObject = go;
        // Only the root object is checked here, while the component list below also searches the
        // children.
        ObjectSettings = GameObject.GetComponent<ObjectSettings> ();
        Name = name;

        var identifier = go.GetComponentInChildren<Identifier>();
        if (identifier != null)
        {
            Identifier = identifier.ObjectId;
        }

        // The first ObjectSettings in the hierarchy is placed first in Components. Components of
        // exactly that type are skipped later, but subclasses of it are not.
        var objectSettings = go.GetComponentInChildren<ObjectSettings>();
        if (objectSettings != null)
        {
            var firstSettings = EditorComponent.FromComponent(objectSettings);
            AddComponent(firstSettings);
        }

        var components = go.GetComponentsInChildren<BaseComponent>();

        foreach (var component in components)
        {
            if (component.GetType() == typeof(ObjectSettings))
            {
                continue;
            }

            // Components that FromComponent returns null for are left out.
            var editorComponent = EditorComponent.FromComponent(component);
            if (editorComponent != null)
            {
                AddComponent(editorComponent);
            }
        }
    }

    /// <summary>
    /// Initialized before any constructor body runs, so AddComponent works inside the constructor.
    /// </summary>
    public List<EditorComponent> Components = new List<EditorComponent>();

    public void AddComponent(EditorComponent component)
    {
        Components.Add(component);
    }

    public static EditorGameObject FromGameObject(GameObject go)
    {
        // A null object throws; otherwise the cached wrapper is returned, or a new one named after
        // the object is stored and returned.
        if (go == null)
            throw new System.ArgumentNullException("Game object should not be null !");

        if (EditorGameObjectIndex.ContainsKey(go))
        {
            return EditorGameObjectIndex[go];
        }

        EditorGameObject newEditorGameObject = new EditorGameObject(go, go.name);
        EditorGameObjectIndex[go] = newEditorGameObject;
        return newEditorGameObject;
    }
}
