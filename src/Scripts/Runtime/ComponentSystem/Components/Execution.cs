/*
 * Holds an object's execution mode as a bit-flag set and can hide itself from the inspector and
 * hierarchy; the static SceneMode starts with the same Play, Preview and Edition bits as AllMode.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
public sealed class Execution : BaseComponent, IHideInInspector {
    [Flags]
    public enum Mode {
        Play = 1,
        Preview = 1 << 1,
        Edition = 1 << 2,
        Menu = 1 << 3,
        None = 1 << 4,
    }

    /// <summary>
    /// AllMode leaves out the Menu and None bits.
    /// </summary>
    public const Mode AllMode = Mode.Play | Mode.Preview | Mode.Edition;

    public static Mode SceneMode = Mode.Play | Mode.Preview | Mode.Edition;

    public Mode CurrentMode {
        get { return executionMode; }
    }

    [SerializeField]
    private Mode executionMode;

    public bool DisableObject;

    public void HideInspector() {
        hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
    }
}
