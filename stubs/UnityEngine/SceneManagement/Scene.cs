// Stand-in for the Unity engine: Scene, a handle on a loaded (or once loaded) scene; scenes here hold only what code creates in them.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        internal int handle => m_Handle;

        public string name => SceneManager.Data(m_Handle)?.Name;

        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;

        public override int GetHashCode() => m_Handle;
    }
}
