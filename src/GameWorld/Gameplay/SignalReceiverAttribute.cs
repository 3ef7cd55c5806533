/*
 * Marks methods that signal senders may target, with an optional display name and a flag that
 * hides the method from non-developer users.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public class SignalReceiverAttribute : Attribute
{
    public string Name { get; private set; }
    public bool DevOnly { get; private set; }
    public bool LogEnabled { get; set; }
    public SignalReceiverAttribute(params UtilityAttribute[] utilities) : this(null, false) { }
    public SignalReceiverAttribute(string name = null, bool devOnly = false)
    {
        Name = name;
        DevOnly = devOnly;
    }
}
