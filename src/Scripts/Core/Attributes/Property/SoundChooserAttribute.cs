/*
 * Field-only marker property attribute with no data; PropertyAttribute is fully qualified because
 * only System is imported.
 */
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class SoundChooserAttribute : UnityEngine.PropertyAttribute
{
    public SoundChooserAttribute() { }
}
