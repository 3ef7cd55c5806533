// Stand-in for the Unity engine: CanvasRenderer, which keeps the colour and alpha a UI graphic would be drawn with.
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public Color GetColor()
        {
            return m_Color;
        }

        public void SetColor(Color color)
        {
            m_Color = color;
        }
    }
}
