/*
 * Finds the Execution component on an object and turns Execution.Mode flag tests and changes into
 * BitMask calls on the mode's int value.
 */
using UnityEngine;

public static class ExecutionExtentions
{
    /// <summary>
    /// Looks only on the component's own GameObject, not its parents.
    /// </summary>
    public static Execution GetExecutionMode(this Component comp)
    {
        return comp.gameObject.GetExecutionMode();
    }

    public static Execution GetExecutionMode(this GameObject go)
    {
        return go.GetComponent<Execution>();
    }

    public static void SetExecutionMode(this GameObject go, Execution.Mode mode)
    {
        // Expects an Execution component on the object; without one the lookup returns null and
        // the assignment throws.
        go.GetExecutionMode().ExecutionMode = mode;
    }

    public static bool HasMultipleValues(this Execution.Mode type)
    {
        return BitMask.HasMultipleValues((int)type);
    }

    public static bool HasAll(this Execution.Mode type, Execution.Mode value)
    {
        return BitMask.HasAll((int)type, (int)value);
    }

    public static bool HasAny(this Execution.Mode type, Execution.Mode value)
    {
        return BitMask.HasAny((int)type, (int)value);
    }

    public static bool Is(this Execution.Mode type, Execution.Mode value)
    {
        return BitMask.Is((int)type, (int)value);
    }

    public static Tag Add(this Execution.Mode type, Execution.Mode value)
    {
        return (Tag)BitMask.Add((int)type, (int)value);
    }

    public static Tag Remove(this Execution.Mode type, Execution.Mode value)
    {
        return (Tag)BitMask.Remove((int)type, (int)value);
    }
}
