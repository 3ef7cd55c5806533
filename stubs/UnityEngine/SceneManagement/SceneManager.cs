// Stand-in for the Unity engine: SceneManager, which scenes are loaded and active; a loaded scene has no content (scenes are not written).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle;
            public string Name;
            public string Path;
            public int BuildIndex;
            public bool IsLoaded;
        }

        private sealed class PendingOperation
        {
            public AsyncOperation Operation;
            public bool Unload;
            public string Name;
            public int Handle;
            public LoadSceneMode Mode;
        }

        internal const int DontDestroyOnLoadHandle = -1;

        private static readonly SceneData s_DontDestroyOnLoad = new SceneData { Handle = DontDestroyOnLoadHandle, Name = "DontDestroyOnLoad", Path = "", BuildIndex = -1, IsLoaded = true };
        private static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly Dictionary<string, int> s_BuildIndices = new Dictionary<string, int>();
        private static readonly List<PendingOperation> s_Pending = new List<PendingOperation>();
        private static SceneData s_Active;
        private static int s_NextHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        internal static SceneData Data(int handle)
        {
            if (handle == DontDestroyOnLoadHandle)
            {
                return s_DontDestroyOnLoad;
            }
            return s_Scenes.TryGetValue(handle, out SceneData data) ? data : null;
        }

        internal static int HandleForNewObject()
        {
            EnsureScene();
            return s_Active.Handle;
        }

        private static void EnsureScene()
        {
            if (s_Active == null)
            {
                s_Active = NewScene("Untitled");
                s_Active.IsLoaded = true;
                s_Loaded.Add(s_Active);
            }
        }

        private static SceneData NewScene(string name)
        {
            // Any name loads here and takes the next free build index on first use; Unity only
            // loads scenes listed in Build Settings and logs an error for others.
            if (!s_BuildIndices.TryGetValue(name, out int index))
            {
                index = s_BuildIndices.Count;
                s_BuildIndices[name] = index;
            }
            // The path is always built as Assets/Scenes/name.unity here; in Unity it is the scene
            // asset's real path.
            var data = new SceneData { Handle = ++s_NextHandle, Name = name, Path = "Assets/Scenes/" + name + ".unity", BuildIndex = index };
            s_Scenes[data.Handle] = data;
            return data;
        }

        public static Scene GetActiveScene()
        {
            EnsureScene();
            return new Scene(s_Active.Handle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = Data(scene.handle);
            if (data == null || !data.IsLoaded || data == s_DontDestroyOnLoad)
            {
                return false;
            }
            EnsureScene();
            SceneData previous = s_Active;
            s_Active = data;
            if (previous != data)
            {
                activeSceneChanged?.Invoke(new Scene(previous.Handle), scene);
            }
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            EnsureScene();
            foreach (SceneData data in s_Loaded)
            {
                if (data.Name == name || data.Path == name)
                {
                    return new Scene(data.Handle);
                }
            }
            return default;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                Debug.LogError("Cannot load scene: invalid scene name (empty string) and invalid build index -1");
                return;
            }
            // The scene loads at once here, inside this call; Unity completes a LoadScene call in
            // the next frame.
            DoLoad(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                Debug.LogError("Cannot load scene: invalid scene name (empty string) and invalid build index -1");
                return null;
            }
            var operation = new AsyncOperation();
            s_Pending.Add(new PendingOperation { Operation = operation, Name = sceneName, Mode = mode });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData data = Data(scene.handle);
            if (data == null || !data.IsLoaded || data == s_DontDestroyOnLoad)
            {
                Debug.LogWarning("UnloadSceneAsync: scene to unload is invalid.");
                return null;
            }
            var operation = new AsyncOperation();
            s_Pending.Add(new PendingOperation { Operation = operation, Unload = true, Handle = data.Handle });
            return operation;
        }

        private static void DoLoad(string sceneName, LoadSceneMode mode)
        {
            EnsureScene();
            SceneData data = NewScene(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                SceneData previous = s_Active;
                SceneData[] old = s_Loaded.ToArray();
                foreach (SceneData scene in old)
                {
                    EngineState.DestroyScene(scene.Handle);
                }
                s_Loaded.Clear();
                s_Loaded.Add(data);
                s_Active = data;
                data.IsLoaded = true;
                Time.s_LevelLoadTime = Time.s_Time;
                foreach (SceneData scene in old)
                {
                    scene.IsLoaded = false;
                    sceneUnloaded?.Invoke(new Scene(scene.Handle));
                }
                activeSceneChanged?.Invoke(new Scene(previous.Handle), new Scene(data.Handle));
            }
            else
            {
                s_Loaded.Add(data);
                data.IsLoaded = true;
            }
            sceneLoaded?.Invoke(new Scene(data.Handle), mode);
        }

        private static void DoUnload(int handle)
        {
            SceneData data = Data(handle);
            if (data == null || !data.IsLoaded)
            {
                return;
            }
            if (s_Loaded.Count <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + data.Name + " is not supported.");
                return;
            }
            EngineState.DestroyScene(handle);
            s_Loaded.Remove(data);
            data.IsLoaded = false;
            if (s_Active == data)
            {
                s_Active = s_Loaded[0];
                activeSceneChanged?.Invoke(new Scene(handle), new Scene(s_Active.Handle));
            }
            sceneUnloaded?.Invoke(new Scene(handle));
        }

        internal static void ProcessOperations()
        {
            int count = s_Pending.Count;
            for (int i = 0; i < count && s_Pending.Count > 0; i++)
            {
                PendingOperation pending = s_Pending[0];
                if (!pending.Unload && !pending.Operation.allowSceneActivation)
                {
                    pending.Operation.progress = 0.9f;
                    break;
                }
                s_Pending.RemoveAt(0);
                if (pending.Unload)
                {
                    DoUnload(pending.Handle);
                }
                else
                {
                    DoLoad(pending.Name, pending.Mode);
                }
                pending.Operation.SetDone();
            }
        }

        internal static void ResetState()
        {
            s_Scenes.Clear();
            s_Loaded.Clear();
            s_BuildIndices.Clear();
            s_Pending.Clear();
            s_Active = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
