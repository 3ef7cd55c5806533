/*
 * Marks a game object with a string id, a root flag and a serialize flag. SerializableGameObject
 * reads these to key saved subtrees by id, to start a new id map at roots, and to skip objects
 * marked not to serialize.
 */
using UnityEngine;

[DisallowMultipleComponent]
[ExecuteInEditMode]
public class SerialIdentifier : MonoBehaviour, IHideInInspector
{
    [SerializeField]
    private string id;
    [SerializeField]
    private bool isRoot;
    [SerializeField]
    private bool serialize = true;

    public string Id
    {
        get { return id; }
    }

    /// <summary>
    /// Whether or not this component should be state saved.
    /// </summary>
    public bool Serialize
    {
        get { return serialize; }
    }

    public bool IsRoot
    {
        get { return isRoot; }
        set { isRoot = value; }
    }

    public void HideInspector()
    {
        // Hides the component from both the hierarchy and the inspector.
        hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
    }
}
