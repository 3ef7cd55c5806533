// Stand-in for the Unity engine: Canvas, the root of a UI hierarchy; keeps its settings and draws nothing.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;

        [SerializeField] private Camera m_Camera;

        [SerializeField] private bool m_OverrideSorting;

        [SerializeField] private int m_SortingOrder;

        [SerializeField] private string m_SortingLayerName = "Default";

        [SerializeField] private float m_ScaleFactor = 1f;

        public RenderMode renderMode
        {
            get => m_RenderMode;
            set => m_RenderMode = value;
        }

        public Camera worldCamera
        {
            get => m_Camera;
            set => m_Camera = value;
        }

        public bool overrideSorting
        {
            get => m_OverrideSorting;
            set => m_OverrideSorting = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value;
        }

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set => m_ScaleFactor = value;
        }

        public static void ForceUpdateCanvases()
        {
        }
    }
}
