/*
 * Startup scene controller: hides both error canvases, watches for a failed Steam init and loads
 * the saved resolution. Its Start coroutine then repairs an invalid screen resolution, stops if
 * Steam failed, moves custom levels into save data and checks FMOD. Only when every step passes
 * does it load StartScene after half a second of real time. Steam and FMOD errors leave their
 * canvas up and the scene stays here.
 */
using System;
using System.Collections;
using System.IO;
using FMOD;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class InitManager : BaseComponent
{
    [SerializeField]
    [FormerlySerializedAs("errorCanvas")]
    private Canvas steamErrorCanvas;

    [SerializeField]
    private Canvas fmodErrorCanvas;

    [SerializeField]
    private TextMeshProUGUI fmodErrorText;

    private Timer resetTimer;
    private bool shouldBeFullscreen;


    protected override void OnCreate()
    {
        Time.timeScale = 1;
        steamErrorCanvas.gameObject.SetActive(false);
        fmodErrorCanvas.gameObject.SetActive(false);
        
        SteamManager.OnInitFailed += CheckInitialization;
        GameSettings.LoadCurrentResolutionFromPrefs(false);

        resetTimer.Start(0.05f);
        resetTimer.Loop = true;
        // A missing "FullScreen" pref counts as fullscreen.
        shouldBeFullscreen = PlayerPrefs.GetInt("FullScreen", 1) == 1;
    }


    /// <summary>
    /// Returns false if FMOD setup fails; an exception also shows its message on the FMOD error
    /// canvas and blocks the scene load.
    /// </summary>
    private bool CheckFmodInitState()
    {
        try
        {
            return SoundManager.InitStaticConstructor();
        }
        catch (Exception e)
        {
            loadNextScene = false;
            Debug.LogError("InitManager.CheckFmodInitState encountered an exception " + e);
            fmodErrorCanvas.gameObject.SetActive(true);
            fmodErrorText.text = e.Message;
            return false;
        }
    }

    /// <summary>
    /// Cleared by a Steam init failure or an FMOD exception; Start checks it after the resolution
    /// step.
    /// </summary>
    private bool loadNextScene = true;

    private void CheckInitialization()
    {
        loadNextScene = false;
        steamErrorCanvas.gameObject.SetActive(true);
    }


    private IEnumerator Start()
    {
        yield return StartCoroutine(CheckResolution());
        if (!loadNextScene) yield break; //only do something if we can load the next scene (=no SteamError)
        yield return Wait.ForEndOfFrame;
        TransferCustomLevels();
        if (!CheckFmodInitState()) yield break;

        yield return new WaitForSecondsRealtime(0.5f);
        SceneLoader.Instance.LoadNextScene("StartScene", new LoadingParameters());
    }

    /// <summary>
    /// Runs up to 10 rounds: each round reapplies the saved fullscreen resolution if fullscreen was
    /// wanted but is off, then the windowed one if still invalid, each after 0.1 seconds. Rounds
    /// with a valid resolution do nothing. After that it tries each listed resolution, first in the
    /// preferred mode and then windowed.
    /// </summary>
    private IEnumerator CheckResolution()
    {
        yield return Wait.ForEndOfFrame;
        if (GameSettings.IsScreenResolutionNotValid())
        {
            Debug.LogWarning("Init: Invalid Resolution Error, start workaround !");
            // resolution is broken, try to get it right
            for (int i = 0; i < 10; i++) //try a maximum of 10 times
            {
                if (!Screen.fullScreen && shouldBeFullscreen)
                {
                    yield return new WaitForSecondsRealtime(0.1f); 
                    GameSettings.LoadCurrentResolutionFromPrefs(true);
                }

                if (GameSettings.IsScreenResolutionNotValid())
                {
                    yield return new WaitForSecondsRealtime(0.1f);
                    GameSettings.LoadCurrentResolutionFromPrefs(false);
                }
            }

            if (GameSettings.IsScreenResolutionNotValid())
            {
                yield return Wait.ForEndOfFrame;
                yield return StartCoroutine(TryLoadOtherValidResolutions(shouldBeFullscreen));
            }

            if (GameSettings.IsScreenResolutionNotValid())
            {
                yield return StartCoroutine(TryLoadOtherValidResolutions(false));
            }
        }
    }

    /// <summary>
    /// Walks Screen.resolutions from the last entry toward the first, saving and stopping at the
    /// first valid one; if none is valid, the last one tried stays applied.
    /// </summary>
    private IEnumerator TryLoadOtherValidResolutions(bool fullscreen)
    {
        //try var resolution until valid one
        for (int i = Screen.resolutions.Length - 1; i >= 0; i--)
        {
            yield return Wait.ForEndOfFrame;
            var resolution = Screen.resolutions[i];
            Debug.LogWarning("Init: Invalid Resolution, trying another one: " + resolution);
            Screen.SetResolution(resolution.width, resolution.height, fullscreen);
            if (!GameSettings.IsScreenResolutionNotValid())
            {
                Debug.LogWarning("Init: Valid resolution found: " + resolution);
                GameSettings.SaveCurrentResolutionInPrefs();
                yield break;
            }
        }
    }

    /// <summary>
    /// Runs only when the streaming-assets custom folder exists and the save-data one does not.
    /// Renaming the source to ".backup" afterwards means it runs once. The level indexes are
    /// rebuilt so the moved levels are found.
    /// </summary>
    private void TransferCustomLevels()
    {
        var streamingAssetPath = Path.Combine(Application.streamingAssetsPath, "Editor/Custom");
        var savedataPath = Path.Combine(FileHelper.SaveDataPath, "Custom Levels/Editor");
        if (Directory.Exists(streamingAssetPath) && !Directory.Exists(savedataPath))
        {
            //Clear the read-only flag of the folder
            DirectoryInfo directoryInfo = new DirectoryInfo(streamingAssetPath);
            directoryInfo.Attributes &= ~FileAttributes.ReadOnly;
            //Move custom maps to save data
            FileHelper.CopyDirectory(streamingAssetPath, savedataPath);
            //Backup streamingassets folder
            FileHelper.MoveDirectory(streamingAssetPath, streamingAssetPath + ".backup");
            LevelManager.RebuildIndexes();
        }
    }


    public void QuitApplication()
    {
        Application.Quit();
    }

    public void OnDestroy()
    {
        SteamManager.OnInitFailed -= CheckInitialization;
    }
}
