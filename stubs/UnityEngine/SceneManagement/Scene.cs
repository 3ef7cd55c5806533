// Stand-in for the Unity engine: Scene, a handle on a loaded (or once loaded) scene; scenes here hold only what code creates in them.
using System.Collections.Generic;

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

        public string path => SceneManager.Data(m_Handle)?.Path;

        public int buildIndex => SceneManager.Data(m_Handle)?.BuildIndex ?? -1;

        public bool isLoaded => SceneManager.Data(m_Handle)?.IsLoaded ?? false;

        public int rootCount => isLoaded || m_Handle == SceneManager.DontDestroyOnLoadHandle ? EngineState.RootsOfScene(m_Handle).Count : 0;

        public bool IsValid() => SceneManager.Data(m_Handle) != null;

        public GameObject[] GetRootGameObjects() => EngineState.RootsOfScene(m_Handle).ToArray();

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(EngineState.RootsOfScene(m_Handle));
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;

        public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;

        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;

        public override int GetHashCode() => m_Handle;
    }
}
