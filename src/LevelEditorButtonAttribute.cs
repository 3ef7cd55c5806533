/*
 * Level-editor widget attribute that names a method and resolves it by reflection on the
 * component's Data type.
 */
using System.Reflection;
using UnityEngine;

public class LevelEditorButtonAttribute : LevelEditorWidgetAttribute
{
    public readonly string MethodName;
    MethodInfo eventMethodInfo;

    public LevelEditorButtonAttribute(string methodName)
    {
        MethodName = methodName;
    }

    public MethodInfo GetMethodInfo(EditorComponent component)
    {
        // The lookup runs on the first call and is then cached per attribute instance; if no
        // method is found, the result stays null and the lookup is repeated on the next call.
        if (eventMethodInfo == null)
        {
            System.Type instanceType = component.Data.GetType();
            // Public, non-public, instance and static methods are all searched; overloads sharing
            // the name make GetMethod throw AmbiguousMatchException.
            eventMethodInfo = instanceType.GetMethod(MethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        }
        return eventMethodInfo;
    }
}
