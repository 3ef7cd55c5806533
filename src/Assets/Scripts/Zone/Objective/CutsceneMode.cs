/*
 * Singleton component that starts and stops cutscene mode through GameManager, passing whether the
 * HUD hides with animation. When the cutscene completes, it runs the level action chosen in
 * onComplete.
 */
using UnityEngine;

[SerializeInEditor("Cutscene Mode", true, true)]
public class CutsceneMode : ComponentSingleton<CutsceneMode>
{
    enum Mode
    {
        LoadNextLevel,
        RestartLevel,
        CompleteLevel,
        LoseLevel,
        LoadEndCredits
    }

    /// <summary>
    /// Left unset, this holds the first enum value, LoadNextLevel, which CompleteCutscene handles
    /// as skipping the cutscene.
    /// </summary>
    [SerializeInEditor]
    private Mode onComplete;

    [SerializeInEditor("Animate Hide HUD")]
    bool animateHud = true;

    [SignalReceiver]
    public void StartCutscene()
    {
        GameManager.Instance.StartCutscene(true, animateHud);
    }

    [SignalReceiver]
    public void StopCutscene()
    {
        GameManager.Instance.StopCutscene(animateHud);
    }

    [SignalReceiver]
    public void CompleteCutscene()
    {
        // Each mode maps to one GameManager call: skip cutscene, reload scene, complete level,
        // lose level or load end credits.
        switch (onComplete)
        {
            default:
                break;

            case Mode.LoadNextLevel:
                GameManager.Instance.OnSkipCutscene();
                break;

            case Mode.RestartLevel:
                GameManager.Instance.ReloadScene();
                break;

            case Mode.CompleteLevel:
                GameManager.Instance.OnCompleteLevel();
                break;

            case Mode.LoseLevel:
                GameManager.Instance.OnLoseLevel();
                break;

            case Mode.LoadEndCredits:
                GameManager.Instance.LoadEndCredits();
                break;
        }
    }
}
