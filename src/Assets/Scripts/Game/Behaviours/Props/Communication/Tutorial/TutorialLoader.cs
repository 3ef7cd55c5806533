/*
 * Turns a prop into a clickable TV that, once activated, opens a tutorial screen. SetActive and
 * SetInactive play start/stop animations and TV sounds. Winning a level deactivates it through
 * SetInactive, while a loading-screen fade only clears the flag. Both subscriptions are added in
 * OnCreate and removed in OnDestroy. Hover and click work only while active and the mouse is
 * usable, and hovering blocks character selection.
 */
using Framework.Events;
using UnityEngine;
using UnityEngine.SceneManagement;

[DisallowMultipleComponent]
[SerializeInEditor(isHeader: true, addSpace: true)]
public class TutorialLoader : PropBehaviour, IActivable {
	[SerializeField]
	private Transform tutorialScreenPrefab;

	[SerializeField]
	private TutorialSettings settings;

	[SerializeField]
	private SoundEventPlayer tvStaticSound;

	[SerializeField]
	private SoundEventPlayer tvMouseOverSound;

	[SerializeInEditor(isHeader: false, addSpace: true, inPlaymode: false)]
	public SignalSender OnShowTutorial;

	[SerializeInEditor(isHeader: false, addSpace: true, inPlaymode: false)]
	public SignalSender OnHideTutorial;

	/// <summary>
	/// Stays null if the AnimationController is absent or of another type; the mouse handlers check
	/// for that.
	/// </summary>
	private TutorialLoaderAnimationController tutorialAnimator;
	private bool isActive = false;
	/// <summary>
	/// Becomes true in Start, so activating or deactivating before then skips the TV on/off
	/// one-shots.
	/// </summary>
	private bool init = false;

	public bool IsActive {
		get {
			return isActive;
		}
		set {
			// Assigning the current value does nothing, so no animation or sound replays.
			if (isActive != value) {
				SetActive(value);
			}
		}
	}

	protected override void OnCreate() {
		base.OnCreate();

		if (AnimationController != null) {
			tutorialAnimator = AnimationController as TutorialLoaderAnimationController;
		}

		LoadingScreen.OnFadeStart += this.DisallowUseage;
		EndGameCondition.OnWinLevel += this.SetInactive;
	}

	private void Start() {
		init = true;
	}

	[SignalReceiver]
	public void SetActive() {
		if (!isActive) {
			tutorialAnimator.PlayStart();
			if (init) {
				SoundManager.PlayOneShot("event:/Menu/Env_TV_ON", transform.position);
			}
			tvStaticSound.Play();
		}
		isActive = true;
	}

	public void SetActive(bool state) {
		if (state) {
			SetActive();
		}
		else {
			SetInactive();
		}
	}

	[SignalReceiver]
	public void SetInactive() {
		if (isActive) {
			tutorialAnimator.PlayStop();
			if (init) {
				SoundManager.PlayOneShot("event:/Menu/Env_TV_OFF", transform.position);
				tvStaticSound.Stop();
			}
		}
		isActive = false;
	}

	public void DisallowUseage() {
		// Clears the flag without PlayStop or sounds, so a later SetActive replays the start
		// animation.
		isActive = false;
	}

	[SignalReceiver]
	public void ToggleActivation() {
		// From inactive this calls SetActive(true), which reaches SetActive().
		this.SetActive(!this.IsActive);
	}

	private void OnMouseUpAsButton() {
		if (CanExecute && isActive && MouseHelper.IsMouseUseable() && tutorialAnimator != null) {
			LoadTutorial();
			// Resets the hover animation and sound, since OnMouseExit may not follow the click.
			tutorialAnimator.MouseExit();
			SoundManager.PlayOneShot("event:/Menu/Env_TV_Clic");
			tvMouseOverSound.Stop();
		}
	}

	public void OnMouseOver() {
		CharacterSelectionManager.AllowSelection = false;
	}

	public void OnMouseEnter() {
		CharacterSelectionManager.AllowSelection = false;

		if (CanExecute && isActive && MouseHelper.IsMouseUseable() && tutorialAnimator != null) {
			tutorialAnimator.MouseEnter();
			tvMouseOverSound.Play();
		}
	}

	private void OnMouseExit() {
		CharacterSelectionManager.AllowSelection = true;

		if (CanExecute && isActive && MouseHelper.IsMouseUseable() && tutorialAnimator != null) {
			tutorialAnimator.MouseExit();
			tvMouseOverSound.Stop();
		}
	}

	private void LoadTutorial() {
		// This local `transform` hides Component.transform and holds the spawned TutorialScreen.
		var transform = ComponentSingleton<GamePoolManager>.Instance.Spawn(tutorialScreenPrefab).GetComponent<TutorialScreen>();
		// Callbacks are set before Show so the screen already has them when it is shown.
		transform.OnShow = () => {
			OnShowTutorial.Send();
		};
		transform.OnHide = () => {
			OnHideTutorial.Send();
		};
		transform.Show(settings);
	}

	public void OnDestroy() {
		// Static events keep their subscribers, so they are removed here to stop calls into a
		// destroyed instance.
		LoadingScreen.OnFadeStart -= this.DisallowUseage;
		EndGameCondition.OnWinLevel -= this.SetInactive;
	}
}
