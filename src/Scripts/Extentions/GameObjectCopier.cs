/*
 * Copies state between two hierarchies built the same way. Each BaseComponent on the source is
 * read by reflection, keeping only members marked SerializeInEditorAttribute, and the values are
 * written to the target component at the same position. Nothing is written unless both sides have
 * the same number of BaseComponents with matching types in the same order.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class GameObjectCopier
{
    private class BaseComponentCopy
    {
        private BaseComponent Component { get; set; }
        /// <summary>
        /// Keyed by member name, so if two members in the type hierarchy share a name, the one read
        /// last wins.
        /// </summary>
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public BaseComponentCopy(BaseComponent component)
        {
            Component = component;
            var members = ReflectionHelper.GetMembers(
                Component.GetType(),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField | BindingFlags.GetProperty,
                new[] { typeof(SerializeInEditorAttribute) });

            foreach (var member in members)
            {
                AddField(member.Name, ReflectionHelper.GetMemberValue(member, component));
            }
        }

        private void AddField(string fieldInfo, object value)
        {
            if (fieldInfo == null)
                return;

            fields[fieldInfo] = value;
        }

        public Dictionary<string, object> GetFields()
        {
            return fields;
        }
    }

    public static void CopyTo(this GameObject from, GameObject to, bool recurcive = true)
    {
        var baseComponentCopies = new List<BaseComponentCopy>();
        // GetComponentsInChildren without arguments skips inactive children, so components on
        // inactive parts of either hierarchy are left out of the pairing.
        var fromComponents = recurcive ? from.GetComponentsInChildren<BaseComponent>() : from.GetComponents<BaseComponent>();

        foreach (var fromComp in fromComponents)
        {
            baseComponentCopies.Add(new BaseComponentCopy(fromComp));
        }

        var toComponents = recurcive ? to.GetComponentsInChildren<BaseComponent>() : to.GetComponents<BaseComponent>();
        // All source values are read before these checks, and the checks finish before any write,
        // so a mismatch leaves the target untouched.
        if (fromComponents.Length != toComponents.Length)
        {
            Debug.LogWarning("Cannot copy game object to target, component counts differ.");
            return;
        }

        for (int i = 0; i < fromComponents.Length; i++)
        {
            var fromComp = fromComponents[i];
            var toComp = toComponents[i];

            if (fromComp.GetType() != toComp.GetType())
            {
                Debug.LogWarning("Cannot copy game object to target, component order differ.");
                return;
            }
        }

        for (int i = 0; i < baseComponentCopies.Count; i++)
        {
            var baseCompCopy = baseComponentCopies[i];
            var toComp = toComponents[i];

            foreach (var field in baseCompCopy.GetFields())
            {
                ReflectionHelper.SetMember(toComp, field.Key, field.Value,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField | BindingFlags.GetProperty | BindingFlags.SetProperty);
            }
        }
    }
}
