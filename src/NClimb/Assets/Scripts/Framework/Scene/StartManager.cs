/*
 * Runs the start-up sequence. It deletes an old user data folder, loads game settings, hides the
 * cursor and installs the serialized asset indexes as the global ones. It then drives the logo
 * animation and the input context through delayed calls. LoadNextScene hands control to the scene
 * loader only once, however often it is called.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

/// <summary>
/// Startup script. Sets up asset indexes, plays the logos and loads next scene.
/// </summary>
public class StartManager : BaseComponent
{
    #region Protected

    [SerializeField]
    private float setContextTimer = 0, 
        ixtevexLogoTimer = 0, 
        jalriliaLogoTimer = 0;

    [SerializeField]
    private bool showLoadingText, showLoading = true;

    [SerializeField]
    [SceneChooser]
    private string nextScene;

    [SerializeField]
    private LevelElementIndex levelElementIndex;

    [SerializeField]
    private VisualEffectIndex visualEffectIndex;

    [SerializeField]
    private ShaderAnimatorIndex shaderAnimatorIndex;

    [SerializeField]
    private FmodAssetIndex fmodAssetIndex;
    
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private SoundEventPlayer sound;

    [SerializeField]
    private InputContextChooser input;

    #endregion

    #region Private

    private bool isLoading;

    #endregion

    #region Unity

    /// <summary>
    /// Resets the global time scale to normal speed before Start runs, in case an earlier scene
    /// changed it.
    /// </summary>
    protected override void OnCreate()
    {
        Time.timeScale = 1;
    }

    private IEnumerator Start()
    {
        // Deletes the UserData folder under the persistent data path, with all its contents,
        // before any settings are loaded.
        CleanupOldSave();
        yield return Wait.ForEndOfFrame;

        GameSettings.LoadIfNeeded();

        CursorManager.ShowCursor(false, true);
        // The global indexes are set from this object's serialized fields, so the code that reads
        // them afterwards gets these assets.
        LevelElementIndex.Index = levelElementIndex;
        VisualEffectIndex.Index = visualEffectIndex;
        ShaderAnimatorIndex.Index = shaderAnimatorIndex;
        FmodAssetIndex.Index = fmodAssetIndex;

        yield return Wait.ForEndOfFrame;

        // The second delay starts only when the first fires, so the end trigger comes after the
        // sum of both delays: delays of 3 and 2 fire NextLogo at 3 and EndLogo at 5.
        Timer.DelayedCall(ixtevexLogoTimer, () =>
        {
            animator.SetTrigger("NextLogo");

            Timer.DelayedCall(jalriliaLogoTimer, () =>
            {
                animator.SetTrigger("EndLogo");
            });
        });

        yield return Wait.ForEndOfFrame;

        Timer.DelayedCall(setContextTimer, () =>
        {
            input.SetContext();
        });
    }

    #endregion

    #region Methods

    public void PlaySound()
    {
        sound.Play();
    }

    public void PlayThunderSound()
    {
        sound.SetEventParameter("IntroThunder", 1f);
    }

    public void SkipLogos()
    {
        LoadNextScene();
    }

    public void LoadNextScene()
    {
        // isLoading turns every call after the first into a no-op, so skipping repeatedly still
        // starts only one scene load; the thunder parameter is reset and the sound stopped first.
        if (!isLoading)
        {
            sound.SetEventParameter("IntroThunder", 0f);
            sound.Stop();

            isLoading = true;
            ComponentSingleton<SceneLoader>.Instance.LoadNextScene(nextScene, new LoadingParameters()
            {
                ShowLoading = showLoading
            });
        }
    }

    private void CleanupOldSave()
    {
        string path = Application.persistentDataPath + "/UserData";

        if (System.IO.Directory.Exists(path))
            System.IO.Directory.Delete(path, true);
    } 

    #endregion
}
