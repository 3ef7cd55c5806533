/*
 * Converts a BaseComponent marked with SerializeInEditorAttribute into its type name plus a map of
 * member names to values, and writes such a map back onto a live component. SetComponentValues
 * runs once per restored component. Components whose attribute requests it are kept in a static
 * set until InitializeComponents is called after loading, which runs their InitializeFields and
 * empties the set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class SerializableComponent
{
    /// <summary>
    /// List of component to be awoken after Component class deserialization.
    /// </summary>
    private static readonly HashSet<BaseComponent> initializeAfterLoad = new HashSet<BaseComponent>();
    /// <summary>
    /// Member name to saved value; names come from members carrying SerializeInEditorAttribute.
    /// </summary>
    public Dictionary<string, object> Fields = new Dictionary<string, object>();

    /// <summary>
    /// Component complete type name.
    /// It's the type of the component.
    /// </summary>
    public string TypeName { get; set; }

    /// <summary>
    /// Called after load.
    /// </summary>
    public static void InitializeComponents()
    {
        foreach (BaseComponent component in initializeAfterLoad)
        {
            // Runs only after values were set on every queued component during loading.
            component.InitializeFields();
        }
        initializeAfterLoad.Clear();
    }

    private void AddField(string fieldName, object value)
    {
        if (!fieldName.IsNullOrEmpty())
        {
            // A repeated name overwrites the earlier value, and empty or null names are dropped.
            Fields[fieldName] = value;
        }
    }

    /// <summary>
    /// Set component fields with deserialized values.
    /// </summary>
    /// <param name="component">Component.</param>
    /// <returns>True if the component is notified of the deserialization.</returns>
    public bool SetComponentValues(BaseComponent component)
    {
        SerializeInEditorAttribute attribute = component.GetAttribute<SerializeInEditorAttribute>();
        if (attribute == null)
            return false;
        // Dev-only components are left untouched for non-dev users.
        if (attribute.DevOnly && !UserManager.IsUserDev)
            return false;
		// When EditorVisibility converts to false, the component is skipped only if
		// IgnoreSerialization is set; a visible component is always written.
		if (!component.EditorVisibility)
		{
			if (component.EditorVisibility || component.EditorVisibility.IgnoreSerialization)
				return false;
		}

        // Set all values
        foreach (var fieldValue in Fields)
        {
            // Each stored value is applied by name, including non-public and inherited members,
            // through ReflectionHelper's JSON conversion.
            ReflectionHelper.SetMemberFromJson(component, fieldValue.Key, fieldValue.Value,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy
                | BindingFlags.GetField | BindingFlags.GetProperty | BindingFlags.SetProperty);
        }

        if (attribute.InitAfterLoad)
        {
            // The set holds each component once, even if values are applied to it more than once
            // before InitializeComponents.
            initializeAfterLoad.Add(component);
        }

        IDeserializable o = component as IDeserializable;
        if (o != null)
        {
            o.OnDeserialized();
            // True only for IDeserializable components; RetrieveComponents queues these and calls
            // OnGameObjectDeserialized after all components of the object are set.
            return true;
        }
        return false;
    }

    public static SerializableComponent FromComponent(BaseComponent component)
    {
        if (component.HasAttribute<SerializeInEditorAttribute>())
        {
			// Together the two checks skip only components that are hidden and marked
			// IgnoreSerialization.
			if (component.EditorVisibility || (!component.EditorVisibility && !component.EditorVisibility.IgnoreSerialization))
			{
				Type type = component.GetType();
				var serializableComponent = new SerializableComponent
				{
					TypeName = type.AssemblyQualifiedName
				};
				foreach (var member in ReflectionHelper.GetMembers(type,
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy
					| BindingFlags.GetField | BindingFlags.GetProperty,
					new[] { typeof(SerializeInEditorAttribute) }))
				{
					serializableComponent.AddField(member.Name, ReflectionHelper.GetMemberValue(member, component));
				}
				// Returns null when no member was collected; SerializableGameObject.AddComponent
				// drops null results.
				if (serializableComponent.Fields.Count > 0)
				{
					return serializableComponent;
				}
			}
        }
        return null;
    }
}
