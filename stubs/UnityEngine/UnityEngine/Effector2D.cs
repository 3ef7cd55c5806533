// Stand-in for the Unity engine: the 2D effectors (their settings only; they apply nothing).
namespace UnityEngine
{
    public class Effector2D : Behaviour
    {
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
    }

    public class SurfaceEffector2D : Effector2D
    {
        public float speed { get; set; }
        public float forceScale { get; set; } = 0.1f;
    }
}
