/*
 * Visibility is a serializable flag that converts implicitly to and from bool, so it can stand in
 * for a bool while carrying inspector-set extras: a custom name, a dev-only flag and a
 * serialization opt-out.
 */
using System;
using UnityEngine;

[Serializable]
public struct Visibility
{
    [SerializeField]
    private bool visible;

    [SerializeField]
    private bool devOnly;

    [SerializeField]
    private bool ignoreSerialization;

    [SerializeField]
    private string customName;
    public string CustomName
    {
        get { return customName; }
        set { customName = value; }
    }

    public bool IgnoreSerialization
    {
        get { return ignoreSerialization; }
    }

    public bool DevOnly
    {
        get { return devOnly; }
    }

    public static Visibility Visible
    {
        get { return new Visibility(true); }
    }

    public Visibility(bool visible)
    {
        // Starting from a default instance gives every field a value, so converting from a bool
        // leaves all settings but visible at their defaults.
        this = new Visibility();
        this.visible = visible;
    }

    public static implicit operator bool(Visibility m)
    {
        return m.visible;
    }

    public static implicit operator Visibility(bool value)
    {
        return new Visibility(value);
    }
}
