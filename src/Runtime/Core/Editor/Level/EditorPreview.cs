/*
 * Keeps a painted preview sprite fixed in place. Update snaps it back to the position recorded at
 * Start or in ObjectMovedInEditor, unless FollowParent is set or IsPainted is false.
 */
using UnityEngine;

public class EditorPreview : BaseComponent
{
    [SerializeField]
    private tk2dBaseSprite sprite;

    public tk2dBaseSprite Sprite
    {
        get
        {
            return sprite;
        }
    }

    public bool IsPainted = true;
    public bool FollowParent = false;

    private Vector3 position;

    protected void Start()
    {
        if (IsPainted)
        {
            position = transform.position;
        }
    }

    private void ObjectMovedInEditor(Vector3 previousPosition)
    {
        if (IsPainted)
        {
            position = transform.position;
        }
    }

    public void Update()
    {
        if (IsPainted && !FollowParent && transform.position != position)
        {
            transform.position = position;
        }
    }
}
