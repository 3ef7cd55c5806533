/*
 * Holds the object that a box-collider selection child stands for; SetBrushObjectData sets Target.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof (BoxCollider))]
public class EditorSelector : BaseComponent
{
    public GameObject Target;
}
