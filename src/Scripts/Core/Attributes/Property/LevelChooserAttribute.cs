/*
 * Field-only property attribute storing a LevelManager.SourceMode value given at construction and
 * fixed afterwards.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class LevelChooserAttribute : PropertyAttribute
{
    public LevelManager.SourceMode Mode { get; private set; }

    public LevelChooserAttribute(LevelManager.SourceMode mode)
    {
        Mode = mode;
    }
}
