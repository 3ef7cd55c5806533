/*
 * Drives scene changes through an additive loading scene and keeps a stack of per-scene
 * Parameters, so a scene can be returned to with the values it had. LoadNextScene pushes the
 * current scene's parameters, and LoadPreviousScene pops back to a named entry. Both then run
 * LoadScene, which loads the loading scene, waits for ReadyToLoad, fires OnLoadScene and frees
 * tweens and memory. It then waits for an optional SetWaitUntil condition and finally loads the
 * target as a single scene. IsLoading rejects overlapping requests and is cleared by the
 * sceneLoaded callback for single loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

#pragma warning disable 0618

public class SceneLoader : ComponentSingleton<SceneLoader> {
    public static bool IsLoading { get; private set; }
    public static System.Action BeforeLoadScene;
    public static System.Action OnLoadScene;
    public static System.Action OnSceneLoaded;

    private readonly Stack<Parameters> scenesParameters = new Stack<Parameters>();
    /// <summary>
    /// Used by at most one load: LoadScene waits on it and then resets it to null.
    /// </summary>
    private static Func<bool> waitUntil;

    public Parameters CurrentSceneParams { get; private set; }

    public LoadingParameters CurrentLoadingParams { get; private set; }

    public string CurrentScene {
        get { return SceneManager.GetActiveScene().name; }
    }

    public string PreviousScene { get; private set; }

    public string NextScene { get; private set; }
    /// <summary>
    /// Set by ReadyToLoad and reset at the end of every LoadScene; LoadScene waits on it once the
    /// loading scene is in.
    /// </summary>
    private bool readyToLoad;

    protected override void OnAwake() {
        base.OnAwake();
        SceneManager.sceneLoaded += OnLoaded;
        CurrentSceneParams = Parameters.Empty;
        Instance.DontDestroyOnLoad();
    }

    public static void SetWaitUntil(Func<bool> wait) {
        waitUntil = wait;
    }

    private void OnLoaded(Scene scene, LoadSceneMode loadSceneMode) {
        // Only a single-mode load ends loading; the additive LoadingScene also raises sceneLoaded
        // but leaves IsLoading set.
        if (loadSceneMode == LoadSceneMode.Single) IsLoading = false;
    }

    public bool SceneExists(string sceneName) {
        return Application.CanStreamedLevelBeLoaded(sceneName);
    }

    /// <summary>
    /// Returns the operation only in async mode; a synchronous load, or a scene that cannot be
    /// loaded, returns null.
    /// </summary>
    public AsyncOperation LoadSceneAdditive(string sceneName, bool async = true) {
        if (SceneExists(sceneName)) {
            if (async) {
                return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            }
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        } else {
            Debug.LogWarning("Cannot load scene " + sceneName);
        }
        return null;
    }

    public void ReadyToLoad() {
        readyToLoad = true;
    }

    private void SetTimeScale(float value) {
        Time.timeScale = value;
    }

    public void LoadNextScene(string sceneName, LoadingParameters parameters = default(LoadingParameters),
        Parameters nextSceneParams = null, Parameters currentSceneParams = null) {
        StartCoroutine(StartLoadNextScene(sceneName, parameters, nextSceneParams, currentSceneParams));
    }

    private IEnumerator StartLoadNextScene(string sceneName, LoadingParameters parameters,
        Parameters nextSceneParams, Parameters currentSceneParams) {
        // StartCoroutine runs this coroutine and the nested LoadScene up to their first yield at
        // once, so IsLoading is already true when a second request arrives in the same frame.
        if (IsLoading) {
                Debug.LogWarning("Cannot load scene " + sceneName + ", a scene is already loading.");
            yield break;
        }
        if (SceneExists(sceneName)) {
            var currentScene = CurrentScene;
            // The outgoing scene's parameters are tagged with its name so LoadPreviousScene can
            // find them by Id on the stack.
            currentSceneParams = currentSceneParams ?? new Parameters();
            currentSceneParams.Id = currentScene;

            nextSceneParams = nextSceneParams ?? new Parameters();
            nextSceneParams.Id = sceneName;

            Instance.scenesParameters.Push(currentSceneParams);
            // CurrentSceneParams switches to the target before the scene itself loads.
            CurrentSceneParams = nextSceneParams;
            StartCoroutine(LoadScene(sceneName, parameters));
        } else {
            Debug.LogWarning("Cannot load scene " + sceneName);
        }
    }

    public void LoadPreviousScene(string sceneName, LoadingParameters parameters = default(LoadingParameters)) {
        StartCoroutine(StartLoadPreviousScene(sceneName, parameters));
    }

    private IEnumerator StartLoadPreviousScene(string sceneName, LoadingParameters parameters) {
        if (IsLoading) {
            Debug.LogWarning("Cannot load scene " + sceneName + ", a scene is already loading.");
            yield break;
        }

        if (SceneExists(sceneName)) {
            // Fresh parameters for the target are used unless the stack holds a matching entry.
            var sceneParameters = new Parameters(sceneName);
            CurrentSceneParams = sceneParameters;
            if (scenesParameters.Contains(sceneParameters)) {
                // Pops until an entry with the target Id is found, dropping the scenes visited
                // after it; for example, stack Menu, Map, Level with target Map pops Level, then
                // Map, leaving Menu.
                while (scenesParameters.Count > 0) {
                    var scene = scenesParameters.Pop();
                    if (scene.Id == sceneName) {
                        CurrentSceneParams = scene;
                        break;
                    }
                }
            }
            StartCoroutine(LoadScene(sceneName, parameters));
        } else {
            Debug.LogWarning("Cannot load scene " + sceneName);
        }
    }

    private IEnumerator LoadScene(string sceneName, LoadingParameters parameters) {
        CurrentLoadingParams = parameters;
        if (SceneExists(sceneName)) {
            CursorManager.SetCursor(null, Vector2.zero, CursorMode.Auto);
            IsLoading = true;
            // StopTime freezes the game at timeScale 0 while the loading scene shows; timeScale is
            // set back to 1 before the target loads.
            SetTimeScale(CurrentLoadingParams.StopTime ? 0 : 1);

            NextScene = sceneName;
            PreviousScene = CurrentScene;
            BeforeLoadScene?.Invoke();
            // Loaded additively so the current scene stays until the final single-mode load
            // replaces both scenes.
            yield return SceneManager.LoadSceneAsync("LoadingScene", LoadSceneMode.Additive);
            // Blocks until ReadyToLoad is called; without that call the load never advances.
            yield return new WaitUntil(() => readyToLoad);
            OnLoadScene?.Invoke();
            if (parameters.ShowLoading) {
                // Realtime wait because timeScale may be 0 at this point.
                yield return new WaitForSecondsRealtime(1f);
            }

            // Kills every tween, unloads assets no longer referenced and forces a garbage
            // collection, then waits a frame before switching.
            DG.Tweening.DOTween.KillAll(false);
            Resources.UnloadUnusedAssets();
            GC.Collect();
            yield return Wait.ForEndOfFrame;

            SetTimeScale(1);

            if (waitUntil != null) {
                yield return new WaitUntil(waitUntil);
                waitUntil = null;
            }

            // A single-mode load replaces every open scene, LoadingScene included, and its
            // sceneLoaded callback clears IsLoading.
            yield return SceneManager.LoadSceneAsync(sceneName);
            OnSceneLoaded?.Invoke();
        }
        // Also runs when the scene check fails, so a ready flag from one call never carries over
        // to the next.
        readyToLoad = false;
        NextScene = string.Empty;
    }
}
