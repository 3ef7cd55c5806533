// Stand-in for the Unity engine: one hit of a UI raycast.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        private GameObject m_GameObject;

        public BaseRaycaster module;

        public float distance;

        public float index;

        public int depth;

        public int sortingLayer;

        public int sortingOrder;

        public Vector3 worldPosition;

        public Vector3 worldNormal;

        public Vector2 screenPosition;

        public GameObject gameObject
        {
            get => m_GameObject;
            set => m_GameObject = value;
        }
    }
}
