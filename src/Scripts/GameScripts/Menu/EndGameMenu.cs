/*
 * Shows the win or lose screen when a level ends. Start hides the camera and both screens; Show
 * turns the camera on, switches music to the result state, pauses the game, clears input, reads
 * the end state from GameManager and starts preloading the next level unless the level was lost.
 * It then slows time to a stop while the matching screen plays. The buttons retry, load the next
 * level or the main menu, or go back through GameManager.
 */
using DG.Tweening;
using Framework;
using Framework.Inputs;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EndGameMenu : ComponentSingleton<EndGameMenu>
{
    [SerializeField]
    private WinScreen winScreen = null;

    [SerializeField]
    private LoseScreen loseScreen = null;

    [SerializeField]
    private EventSystem eventSystem = null;

    [SerializeField]
    private Camera camera = null;
    
    private EndGameParam endParam;

    private bool closed;

    private void Start()
    {
        this.camera.gameObject.SetActive(false);
        this.winScreen.SetActive(false);
        this.loseScreen.SetActive(false);
    }

    public void Show()
    {
        this.camera.gameObject.SetActive(true);

        MusicPlayer.Instance.State = MusicPlayer.MusicState.Result;
        MusicPlayer.Instance.OverrideLevelTrack = true;
        MusicPlayer.Instance.PlayMusic();

        GameConf.Paused = true;
        // TimeScale is put back to 1; SlowTime then eases ForcedTimeScale from 1 to 0 and reads
        // TimeScale for the pitch.
        TimeManager.Instance.TimeScale = 1;

        InputManager.Instance.SetCurrentContext(null);

        if (GameManager.Instance != null)
        {
            this.endParam = GameManager.Instance.EndParam;

            // Next level stays disabled until the preload callback runs; closed keeps that
            // callback from touching the button after this object is destroyed.
            this.winScreen.NextLevelButton.interactable = false;
            if (this.endParam.EndLevelState != EndLevelState.Lost)
            {
                GameManager.Instance.PreloadNextLevel(this.endParam.NextLevel, (nextLevel) =>
                {
                    if (!this.closed)
                    {
                        this.winScreen.NextLevelButton.interactable = true;
                    }
                });
            }
        }
        else
        {
            // Without a GameManager, the event system is turned on and a completed result with an
            // empty Level and time 0:00 is used.
            this.eventSystem.gameObject.SetActive(true);

            this.endParam = new EndGameParam()
            {
                CurrentLevel = new Level(),
                EndLevelState = EndLevelState.Completed,
                Time = "0:00",
            };
        }

        this.PlayAnimations();

        GameSoundManager.Instance.StopAmbientEvents();
    }

    private void PlayAnimations()
    {
        this.SlowTime();

        if (this.endParam.EndLevelState == EndLevelState.Lost)
        {
            this.loseScreen.Show(this.endParam);
        }
        else
        {
            this.winScreen.Show(this.endParam);
        }
    }

    private void SlowTime()
    {
        // Eases ForcedTimeScale from 1 to 0 over 2 seconds, matching sfx pitch to the time scale
        // each step, then force stops time and sound effects. SetUpdate(true) runs the tween on
        // unscaled time so it keeps going as the time scale drops.
        DOTween.To((time) =>
        {
            TimeManager.Instance.ForcedTimeScale = time;

        }, 1, 0, 2)
        .SetEase(Ease.InOutQuad)
        .OnUpdate(() => SoundManager.SetSfxPitch(TimeManager.Instance.TimeScale))
        .OnComplete(() =>
        {
            TimeManager.Instance.ForceStopTime();
            GameSoundManager.Instance.StopSfx();
        })
        .SetUpdate(true);
    }

    public void RetryLevel()
    {
        var parameters = Parameters.Set(
            "level", this.endParam.CurrentLevel,
            "chapter", this.endParam.CurrentLevelChapter,
            "mode", Execution.SceneMode
        );

        SceneLoader.Instance.LoadNextScene("GameScene", new LoadingParameters()
        {
            ShowLoading = true,
            StopTime = true,
        }, parameters);
    }

    public void LoadNextLevel()
    {
        // With no next level, the main menu is loaded with default loading parameters.
        if (this.endParam.NextLevel != null)
        {
            var parameters = Parameters.Set(
                "level", this.endParam.NextLevel,
                "chapter", this.endParam.NextLevelChapter
            );

            SceneLoader.Instance.LoadNextScene("GameScene", new LoadingParameters()
            {
                ShowLoading = true,
                StopTime = true,
            }, parameters);
        }
        else
        {
            SceneLoader.Instance.LoadNextScene("MainMenuScene");
        }
    }

    public void LoadMainMenu()
    {
        GameManager.Instance.BackToMenu();
    }

    public void OnDestroy()
    {
        this.closed = true;
    }
}
