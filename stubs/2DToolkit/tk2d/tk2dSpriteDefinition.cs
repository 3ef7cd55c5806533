// Stand-in for 2D Toolkit: tk2dSpriteDefinition, one sprite of a sprite collection (its geometry and attach points).
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    [Serializable]
    public class AttachPoint
    {
        public string name = "";
    }

    public string name = "";
    public Vector2 texelSize = Vector2.one;
    public Vector3[] untrimmedBoundsData = new Vector3[] { Vector3.zero, Vector3.one };
    public AttachPoint[] attachPoints = new AttachPoint[0];
}
