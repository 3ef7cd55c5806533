/*
 * Fades between scenes with an animator and tells SceneLoader when the new scene may load. Start
 * plays FadeFromScene using the loader's current parameters. PlayLoading then either shows the
 * loading overlay or reports ready at once. When SceneLoader raises OnSceneLoaded, the screen
 * waits 0.75 s of real time and fades out. Destroy re-enables the GUI, fires the one-shot
 * OnFadeOver callback, restores the cursor and removes the object.
 */
using System.Collections;
using C5;
using System;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine.SceneManagement;
using UnityEngine;

public class LoadingScreen : BaseComponent
{
	#region Fields

	public bool ShowLoading = true;
	public bool PlayLoadingMusic = true;

	public float WaitTime;
	public Animator FadeAnimator;
	public ColorBlindRemapper ColorBlind;
	public static Action OnFadeOver;
	public static Action OnFadeStart;
	[SerializeField] MusicPlayer music;

	#endregion

	#region Methods

	protected override void OnAwake()
	{
		base.OnAwake();

		CursorManager.SetCursor();
		transform.parent = SceneLoader.Instance.transform;

		// Subscribed here and removed in OnDestroy, so the static event stops calling this screen
		// once it is gone.
		SceneLoader.OnSceneLoaded += Unload;
		ColorBlind.enabled = false;
	}

	void Start()
	{
		CursorManager.ShowCursor(false, true);
		
		PlayLoadingScreen(SceneLoader.Instance.CurrentLoadingParams);
	}

	public void PlayLoadingScreen(LoadingParameters param)
	{
		// The GUI stays disabled for the whole transition and is turned back on in Destroy.
		GameConf.GuiEnabled = false;
		ShowLoading = param.ShowLoading;
		PlayLoadingMusic = param.PlayMusic;
		FadeAnimator.Play("FadeFromScene");

		if (OnFadeStart != null)
		{
			OnFadeStart();
			// Cleared after it is invoked, so each registered callback runs for one fade only;
			// OnFadeOver below follows the same rule.
			OnFadeStart = null;
		}
	}

	void SetReadyToLoad()
	{
		SceneLoader.Instance.ReadyToLoad();
	}

	void PlayLoading()
	{
		SoundManager.SetMusicVolume(GameSettings.Current.MusicVolume);
		// Without the overlay, ready is reported at once; with it, this method only starts FadeIn
		// and the colour-blind remap, and does not report ready.
		if (ShowLoading)
		{
			music.PlayMusic();
			FadeAnimator.Play("FadeIn");
			ColorBlind.enabled = true;
		}
		else
		{
			if (PlayLoadingMusic)
			{
				music.PlayMusic();
			}
			
			SetReadyToLoad();
		}
	}

	void PlayWait()
	{
		SetReadyToLoad();
	}

	void Unload()
	{
		StartCoroutine(WaitAndUnload());
	}

	IEnumerator WaitAndUnload()
	{
		// Real-time wait, so a paused or scaled Time.timeScale does not stretch it.
		yield return new WaitForSecondsRealtime(0.75f);
		FadeAnimator.Play(ShowLoading ? "FadeOut" : "FadeToScene");
	}

	void PlayFadeToScene()
	{
		ColorBlind.enabled = false;
		FadeAnimator.Play("FadeToScene");
	}

	void Destroy()
	{
		GameConf.GuiEnabled = true;

		if (OnFadeOver != null)
		{
			OnFadeOver();
			OnFadeOver = null;
		}
		
		CursorManager.ShowCursor(true);
		// Resolves to Object.Destroy because the argument is a GameObject, not to this
		// parameterless method.
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		SceneLoader.OnSceneLoaded -= Unload;
	}

	#endregion
}
