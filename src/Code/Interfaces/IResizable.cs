/*
 * Receives a collider's Bounds through OnResize when resizing is reported.
 */
using UnityEngine;

public interface IResizable
{
    void OnResize(Bounds colliderBounds);
}
