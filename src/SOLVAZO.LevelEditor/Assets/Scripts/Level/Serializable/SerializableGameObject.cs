using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A saved tree of names, components and children. Objects carrying a SerialIdentifier are also
/// indexed by id in the nearest root's map, so loading can match them by id instead of by child
/// position.
/// </summary>
public class SerializableGameObject
{
    public string Name;
    public Dictionary<string, SerializableGameObject> IdentifiedObjects;
    public List<SerializableGameObject> GameObjects;
    public List<SerializableComponent> Components;

    public SerializableGameObject()
    {
        Components = new List<SerializableComponent>();
        GameObjects = new List<SerializableGameObject>();
    }

    /// <summary>
    /// Saves GameObject properties, components, and children.
    /// </summary>
    /// <param name="go">Game object.</param>
    /// <param name="includeChildren">If set to <c>true</c> includes saving of children.</param>
    public SerializableGameObject(GameObject go, bool includeChildren)
        : this(go, includeChildren, true, null)
    {
    }

    /// <summary>
    /// Saves GameObject properties, components, and children.
    /// </summary>
    /// <param name="go">Game object.</param>
    /// <param name="includeChildren">If set to <c>true</c> includes saving of children.</param>
    private SerializableGameObject(
        GameObject go,
        bool includeChildren,
        bool isRoot,
        Dictionary<string, SerializableGameObject> identifiedObjects)
        : this()
    {
        if (go == null) throw new ArgumentNullException("go", "SerializableGameObject: Game object should not be null!");
        go.CleanName();
        Name = go.name;

        SerialIdentifier serialId = go.GetComponent<SerialIdentifier>();
        // Create a map of all serial ids for easier lookup later.
        if (isRoot || (serialId != null && serialId.IsRoot))
            identifiedObjects = IdentifiedObjects = new Dictionary<string, SerializableGameObject>();

        // An object whose identifier has Serialize off keeps no components, but its children are
        // still saved.
        if (SaveIdentifiedObject(serialId, identifiedObjects))
        {
            SaveComponents(go);
        }
        
        if (includeChildren)
            SaveChildren(go, identifiedObjects);
    }

    /// <summary>
    /// Saves the game object components.
    /// </summary>
    /// <param name="go">Game object.</param>
    private void SaveComponents(GameObject go)
    {
        // Only fields with public viewable components are saved
        foreach (BaseComponent component in go.GetComponents<BaseComponent>())
        {
            SerializableComponent serializableComponent = SerializableComponent.FromComponent(component);
            AddComponent(serializableComponent);
        }
    }

    /// <summary>
    /// Saves the game object children.
    /// </summary>
    /// <param name="go">Game object.</param>
    /// <param name="rootIdentifiedObjects">Root identified objects map.</param>
    private void SaveChildren(GameObject go, Dictionary<string, SerializableGameObject> rootIdentifiedObjects)
    {
        foreach (Transform child in go.transform)
        {
            // Passing isRoot false makes children share the caller's map unless they are marked
            // IsRoot themselves.
            GameObjects.Add(new SerializableGameObject(child.gameObject, true, false, rootIdentifiedObjects));
        }
    }

    /// <summary>
    /// Determines whether this instance SaveIdentifiedObject the specified serialId rootIdentifiedObjects.
    /// </summary>
    /// <returns><c>true</c> if this instance can be saved or SaveIdentifiedObject the specified serialId rootIdentifiedObjects; otherwise, <c>false</c>.</returns>
    /// <param name="serialId">Serial identifier.</param>
    /// <param name="rootIdentifiedObjects">Root identified objects.</param>
    private bool SaveIdentifiedObject(SerialIdentifier serialId, Dictionary<string, SerializableGameObject> rootIdentifiedObjects)
    {
        if (serialId != null && !serialId.Id.IsNullOrEmpty())
        {
            if (serialId.Serialize)
            {
                if (!rootIdentifiedObjects.ContainsKey(serialId.Id))
                {
                    rootIdentifiedObjects.Add(serialId.Id, this);
                }
                else
                {
                    Debug.LogWarning("SerializableGameObject.SaveWithSerialId - Skip " + serialId.name + ", serial id '" + serialId.Id + "' already exists.");
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    private void AddComponent(SerializableComponent component)
    {
        if (component != null)
        {
            Components.Add(component);
        }
    }

    /// <summary>
    /// Sets the saved GameObject properties, components, and children of given object.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="includeChildren">If set to <c>true</c> include children.</param>
    public void SetGameObjectValues(GameObject go, bool includeChildren = true)
    {
        // The public entry treats go as the root.
        SetGameObjectValues(go, true, includeChildren, this.IdentifiedObjects);
    }

    private void SetGameObjectValues(
        GameObject go,
        bool isRoot,
        bool includeChildren,
        Dictionary<string, SerializableGameObject> identifiedObjects)
    {
        if (go != null)
        {
            go.CleanName();

            SerialIdentifier serialId = go.GetComponent<SerialIdentifier>();
            // Make the root GameObject identified object lookup cache.
            if (isRoot || (serialId != null && serialId.IsRoot))
            {
                go.name = this.Name;
                identifiedObjects = this.IdentifiedObjects = this.IdentifiedObjects ?? new Dictionary<string, SerializableGameObject>();
            }

            var identifiedObject = GetIdentifiedObject(serialId, identifiedObjects, false);
            // Values are restored only when the object is matched by id or has the saved name. A
            // renamed child with no id gets no values, but its children are still visited.
            if (identifiedObject != null || go.name == this.Name)
            {
                // Override script and it's fields with deserialized original values.
                SerializableGameObject serializedObject = identifiedObject ?? this;
                RetrieveComponents(serializedObject, go);
            }

            // Find grandchildren
            if (includeChildren)
                RetrieveChildren(go, identifiedObjects);
        }
    }

    /// <summary>
    /// Sets the structure of the game object, retrieves components, and updates their fields from serialized values.
    /// </summary>
    private void RetrieveComponents(SerializableGameObject serializedObject, GameObject go)
    {
        Dictionary<Type, Queue<Component>> oldComponentsMap = new Dictionary<Type, Queue<Component>>();

        HashSet<Type> valuesTypes = new HashSet<Type>();
        foreach (var component in serializedObject.Components)
        {
            // Type names that no longer resolve are left out of the map.
            if (ReflectionHelper.IsTypeExists(component.TypeName))
            {
                valuesTypes.Add(Type.GetType(component.TypeName));
            }
        }

        foreach (var valueType in valuesTypes)
        {
            if (valueType != null)
                oldComponentsMap[valueType] = new Queue<Component>(go.GetComponents(valueType));
        }

        // Retrieve components
        Queue<Component> initComponents = new Queue<Component>();
        foreach (SerializableComponent component in serializedObject.Components)
        {
            Type type = Type.GetType(component.TypeName);
            if (type != null)
            {
                var oldComponents = oldComponentsMap[type];
                // If identifier component exists, use it, else create new identifier component
                BaseComponent comp;
                if (type == typeof(Identifier))
                {
                    comp = (oldComponents.Count > 0 ? oldComponents.Dequeue() : go.AddComponent<Identifier>()) as BaseComponent;
                }
                else
                {
                    comp = (oldComponents.Count > 0 ? oldComponents.Dequeue() : null) as BaseComponent;
                }
                // Set it's values
                if (comp != null && component.SetComponentValues(comp))
                {
                    initComponents.Enqueue(comp);
                }
            }
        }

        // Init components
        while (initComponents.Count > 0)
        {
            (initComponents.Dequeue() as IDeserializable).OnGameObjectDeserialized();
        }
    }

    /// <summary>
    /// Each child is matched by id first and otherwise by position. childIndex counts every child,
    /// including those matched by id, so positional matches hold only while the child order is as
    /// it was when saved. Children beyond the saved count are left untouched.
    /// </summary>
    private void RetrieveChildren(GameObject go, Dictionary<string, SerializableGameObject> identifiedObjects)
    {
        int childIndex = 0;
        foreach (Transform child in go.transform)
        {
            GameObject childGameObject = child.gameObject;
            var serialId = childGameObject.GetComponent<SerialIdentifier>();
            // fromParent true suppresses the not-found warning, because the positional fallback
            // still applies.
            var identifiedObject = GetIdentifiedObject(serialId, identifiedObjects, true);
            if (identifiedObject != null)
            {
                identifiedObject.SetGameObjectValues(childGameObject, false, true, identifiedObjects);
            }
            else if (childIndex < this.GameObjects.Count)
            {
                GameObjects[childIndex].SetGameObjectValues(childGameObject, false, true, identifiedObjects);
            }
            childIndex++;
        }
    }

    /// <summary>
    /// Gets a game object that was associated with a serial id.
    /// </summary>
    /// <returns>A <see cref="SerializableGameObject"/> if found, otherwise null.</returns>
    /// <param name="serialId">Serial identifier.</param>
    private SerializableGameObject GetIdentifiedObject(SerialIdentifier serialId, Dictionary<string, SerializableGameObject> rootIdentifiedObjects, bool fromParent)
    {
        if (serialId != null && !serialId.Id.IsNullOrEmpty() && serialId.Serialize)
        {
            if (rootIdentifiedObjects.ContainsKey(serialId.Id))
            {
                return rootIdentifiedObjects[serialId.Id];
            }
            else if (!fromParent)
            {
                Debug.LogWarning("SerializableGameObject.GetSavedWithSerialId - Object " + serialId.gameObject + " not found, serial id '" + serialId.Id + "' has not been retrieved.");
            }
        }
        return null;
    }
}
