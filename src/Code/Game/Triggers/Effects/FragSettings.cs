using System;
using UnityEngine;

/// <summary>
/// One fragment thrown by a fragmentation explosion.
/// </summary>
[Serializable]
public class FragSettings
{
    public Vector2 Offset;
    public Vector2 Direction;
    public float Force;
    public bool Throw;
    public float ColliderRadius;
    public float Delay;
}
