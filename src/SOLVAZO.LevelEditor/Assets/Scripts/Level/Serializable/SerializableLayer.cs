using UnityEngine;

/// <summary>
/// Serializable base class for a level layer.
/// </summary>
public class SerializableLayer
{
    public string Name;
    public Vector3 Position;

    public SerializableLayer()
    {
    }
}
