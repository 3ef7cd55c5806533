/*
 * Base data for one signal endpoint: the owning object, its component, the member name, a display
 * title and the object's live position.
 */
using UnityEngine;

public abstract class Link
{
    public GameObject GameObject;
    public BaseComponent Component;
    public string Name;
    public string Title;

    public Vector3 Position
    {
        get
        {
            return GameObject.transform.position;
        }
    }
}
