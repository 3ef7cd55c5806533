/*
 * A continue screen that runs in Play and Preview modes and stays hidden from creation until Start
 * shows its container and plays the Appear animation. It offers retrying the level, returning to
 * the main menu with time stopped, and a BlurScreen step that stops camera shake, blurs the camera
 * and mutes sound effects.
 */
using UnityEngine;
using Framework;

public class ContinueScreen : BaseComponent
{
    [SerializeField]
    private GameObject container = null;
    [SerializeField]
    private Animator animator = null;

    protected override bool OverrideExecutionMode(out Execution.Mode mode)
    {
        mode = Execution.Mode.Play | Execution.Mode.Preview;

        return true;
    }

    protected override void OnCreate()
    {
        container.SetActive(false);
    }

    private void Start()
    {
        container.SetActive(true);
        animator.Play("Appear");
    }

    public void RetryLevel()
    {
        GameManager.Instance.ReloadScene();
    }

    public void LoadMainMenu()
    {
        SceneLoader.Instance.LoadNextScene("MainMenuScene", new LoadingParameters()
        {
            StopTime = true
        });
    }

    public void BlurScreen()
    {
        CameraShaker.Instance.Stop();
        CameraShaker.Instance.PreventShaking(true);

        CameraManager.Instance.Blur(true);
        GameSoundManager.Instance.EnableSfx(false);
    }
}
