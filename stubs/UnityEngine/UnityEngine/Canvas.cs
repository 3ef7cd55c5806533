// Stand-in for the Unity engine: Canvas, the root of a UI hierarchy; keeps its settings and draws nothing.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;

        [SerializeField] private Camera m_Camera;

        [SerializeField] private bool m_OverrideSorting;

        [SerializeField] private string m_SortingLayerName = "Default";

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

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value;
        }
    }
}
