// Stand-in for the Unity engine: the 2D joints (their settings only; nothing is simulated).
namespace UnityEngine
{
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
    }

    public sealed class FixedJoint2D : AnchoredJoint2D
    {
    }
}
