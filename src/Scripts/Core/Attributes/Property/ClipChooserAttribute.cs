/*
 * Field-only property attribute that stores an animation library name, given at construction and
 * fixed afterwards.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field)]
public class ClipChooserAttribute : PropertyAttribute
{
    public string AnimationLibrary { get; private set; }

    public ClipChooserAttribute(string animationLibrary)
    {
        AnimationLibrary = animationLibrary;
    }
}
