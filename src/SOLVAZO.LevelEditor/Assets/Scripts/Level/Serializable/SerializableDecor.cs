/*
 * Holds what is needed to repaint one decor: its guid, position, sorting order, flips and the
 * saved state of its game object tree. DecorSystem is left out of JSON and is set while loading.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

/// <summary>
/// Serializable class based on Decor.
/// </summary>
public class SerializableDecor
{
    public string Guid;
    public Vector3 Position;
    public int SortingOrder;
    public bool HFlip;
    public bool VFlip;
    public SerializableGameObject ObjectData;
    [JsonIgnore]
    public DecorSystem DecorSystem;

    public SerializableDecor() { }

    public SerializableDecor(Decor d)
    {
        Guid = d.Guid;
        Position = d.Position;
        SortingOrder = d.SortingOrder;
        HFlip = d.HFlip;
        VFlip = d.VFlip;
        // Children are included, so the decor's whole object tree is saved.
        ObjectData = new SerializableGameObject(d.GameObject, true);
    }
}
