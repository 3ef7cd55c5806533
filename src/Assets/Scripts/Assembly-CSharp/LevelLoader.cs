using UnityEngine;
using UnityEngine.SceneManagement;

// ReSharper disable once CheckNamespace
[SerializeInEditor(
    "Level Loader",
    true, false, false)]
public sealed class LevelLoader : BaseComponent
{
    [SerializeInEditor]
    public bool ReloadLevel;

    [HideInInspector]
    [SerializeInEditor(null, true, false, true)]
    public Level Level;

    /// <summary>
    /// Loads the next level. If not in play mode, opens the editor
    /// </summary>
    [SignalReceiver("Load Next Level")]
    public void LoadLevel()
    {
        // Outside play mode this signal opens the editor and does not advance to the next level.
        if (Execution.SceneMode != Execution.Mode.Play)
        {
            GameManager.Instance.LoadEditor();
            return;
        }

        GameManager.Instance.LoadNextLevel();
    }

    /// <summary>
    /// Loads the specific level in the current chapter
    /// </summary>
    [SignalReceiver("Load Specific Level", true)]
    public void LoadSpecificLevel()
    {
        // Level is loaded in the current chapter, whatever chapter it belongs to.
        GameManager.Instance.QuickLoadLevel(Level, LevelManager.CurrentChapter);
    }

    /// <summary>
    /// Loads the this scene again.
    /// </summary>
    [SignalReceiver("Reload Current Level")]
    public void ReloadCurrentLevel()
    {
        GameManager.Instance.QuickReloadScene();
    }

    /// <summary>
    /// Loads the alternate level of the current chapter, or the next level when there is none.
    /// If not in play mode, opens the editor
    /// </summary>
    [SignalReceiver("Load Alternate Level")]
    public void LoadAlternateLevel()
    {
        if (Execution.SceneMode != Execution.Mode.Play)
        {
            GameManager.Instance.LoadEditor();
            return;
        }

        ChapterLevel alternateLevel;
        // Falls back to LoadLevel when the chapter has no alternate for the current level id.
        // LoadLevel repeats the play-mode check, which always passes here.
        if (LevelManager.CurrentChapter.GetAlternateLevel(LevelManager.CurrentLevel.Id, out alternateLevel))
        {
            GameManager.Instance.QuickLoadLevel(LevelManager.GetLevelById(alternateLevel.LevelId),
                LevelManager.CurrentChapter);
            return;
        }

        LoadLevel();
    }
}
