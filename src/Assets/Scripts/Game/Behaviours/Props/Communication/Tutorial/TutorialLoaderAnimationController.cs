/*
 * Plays the sprite clips for the TutorialLoader's TV. When the start clip ends, the active clip
 * plays; when the stop clip ends, the renderer is hidden. Hover switches between
 * interableAnimation and activeAnimation only while the loader is active. At Start the renderer is
 * shown only if the loader is already active.
 */
using UnityEngine;

public class TutorialLoaderAnimationController : PropAnimationController<TutorialLoader> {
	[SerializeField]
	private tk2dSpriteAnimation animationLib;

	[SerializeField, ClipChooser("animationLib")]
	private string startAnimation;

	[SerializeField, ClipChooser("animationLib")]
	private string stopAnimation;

	[SerializeField, ClipChooser("animationLib")]
	private string interableAnimation;

	[SerializeField, ClipChooser("animationLib")]
	private string activeAnimation;

	protected override void OnAwake() {
		base.OnAwake();

		DefaultAnimationLibrary = animationLib;
		EventHandler.RegisterEndEvent(startAnimation, () => {
			Play(activeAnimation, null, false, true);
		});
		EventHandler.RegisterEndEvent(stopAnimation, () => {
			Animator.Renderer.enabled = false;
		});
	}
	private void Start() {
		Animator.Renderer.enabled = this.Behaviour.IsActive;
	}

	public void PlayStart() {
		Animator.Renderer.enabled = true;
		Play(startAnimation, null, false, true);
	}

	public void PlayStop() {
		Play(stopAnimation, null, false, true);
	}

	public void MouseEnter() {
		if (Behaviour.IsActive) {
			Play(interableAnimation, null, false, true);
		}
	}

	public void MouseExit() {
		if (Behaviour.IsActive) {
			Play(activeAnimation, null, false, true);
		}
	}
}
