// Stand-in for 2D Toolkit: tk2dSpriteAttachPoint, the child transforms placed at a sprite's attach points.
using UnityEngine;

public class tk2dSpriteAttachPoint : MonoBehaviour
{
    public Transform[] attachPoints = new Transform[0];
}
