/*
 * Puts the music player into alert mode while at least one AlertReporter is active, and takes it
 * out after a delay once all have ended. Reporters sit in a set, so repeated starts from one
 * reporter count once. The end delay is a timer that a new start kills. Cutscene start, scene load
 * and destruction force the alert off and empty the set, and start and end calls are ignored while
 * a cutscene runs.
 */
using DG.Tweening;
using Framework;
using System.Collections.Generic;
using UnityEngine;

public class AlertMusicManager : ComponentSingleton<AlertMusicManager>
{
    [SerializeField]
    private float alertEndDuration;

    private readonly HashSet<AlertReporter> reporters = new HashSet<AlertReporter>();

    private Tween timer;

    private bool inCutscene;

    protected override void OnCreate()
    {
        SceneLoader.OnLoadScene += StopAlert;
        GameManager.OnCutsceneStart += OnCutsceneStart;
        GameManager.OnCutsceneStop += OnCutsceneStop;
    }

    private void OnCutsceneStart()
    {
        inCutscene = true;
        StopAlert();
    }

    private void OnCutsceneStop()
    {
        inCutscene = false;
    }

    public void AlertStart(AlertReporter reporter)
    {
        if (inCutscene)
        {
            return;
        }

        // Killing the pending end timer keeps a fresh start from being cut off by an earlier end.
        timer.Kill();
        reporters.Add(reporter);
        StartAlert();
    }

    public void AlertEnd(AlertReporter reporter)
    {
        if (inCutscene)
        {
            return;
        }

        // Removing a reporter that was never added is harmless, but it can still start the end
        // timer if the set is empty.
        reporters.Remove(reporter);

        if (reporters.Count == 0)
        {
            timer.Kill();
            timer = Timer.DelayedCall(alertEndDuration, StopAlert, false);
        }
    }

    private void StartAlert()
    {
        if (inCutscene)
        {
            return;
        }

        MusicPlayer.Instance.SetAlert(true);
    }

    private void StopAlert()
    {
        reporters.Clear();
        MusicPlayer.Instance.SetAlert(false);
    }

    void OnDestroy()
    {
        if (ApplicationClosing)
        {
            return;
        }

        timer.Kill();
        StopAlert();
        SceneLoader.OnLoadScene -= StopAlert;
        GameManager.OnCutsceneStart -= OnCutsceneStart;
        GameManager.OnCutsceneStop -= OnCutsceneStop;
    }
}
