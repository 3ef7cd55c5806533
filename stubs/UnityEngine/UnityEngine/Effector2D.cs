// Stand-in for the Unity engine: the 2D effectors (their settings only; they apply nothing).
namespace UnityEngine
{
    public class Effector2D : Behaviour
    {
        public bool useColliderMask { get; set; } = true;
        public int colliderMask { get; set; } = -1;
    }

    public class AreaEffector2D : Effector2D
    {
        public float forceAngle { get; set; }
        public bool useGlobalAngle { get; set; }
        public float forceMagnitude { get; set; }
        public float forceVariation { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; }
    }

    public class PlatformEffector2D : Effector2D
    {
        public bool useOneWay { get; set; } = true;
        public bool useOneWayGrouping { get; set; }
        public bool useSideFriction { get; set; }
        public bool useSideBounce { get; set; }
        public float surfaceArc { get; set; } = 180f;
        public float sideArc { get; set; } = 1f;
        public float rotationalOffset { get; set; }
    }

    public class SurfaceEffector2D : Effector2D
    {
        public float speed { get; set; }
        public float speedVariation { get; set; }
        public float forceScale { get; set; } = 0.1f;
        public bool useContactForce { get; set; }
        public bool useFriction { get; set; } = true;
        public bool useBounce { get; set; }
    }
}
