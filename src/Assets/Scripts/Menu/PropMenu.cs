/*
 * Single-button menu that toggles between the Active and Inactive animator states. While hovered,
 * it previews the opposite state, and a state change under the pointer plays a sound.
 * SetButtonListener replaces the button's click event and adds ToggleIsActive to it, so each click
 * runs the given actions and flips the state. OnDespawned resets it to visible and inactive.
 */
#region

using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

#endregion

public class PropMenu : BehaviourMenu<PropBehaviour>
{
	#region Fields

	[SerializeField] private FMODAsset activateSound;
	[SerializeField] private FMODAsset deactivateSound;
	bool isActive;

	bool hovered;
	Button button;

	#endregion

	#region Methods

	protected override void OnAwake()
	{
		// Only the first entry of Buttons is used.
		button = Buttons[0];
	}

	public void SetVisible(bool visible)
	{
		button.targetGraphic.enabled = visible;
		button.interactable = visible;
	}

	public void ShowActive()
	{
		isActive = true;
		Animator.Play("Active");

		if (hovered)
		{
			SoundManager.PlayOneShot(activateSound, transform.position);
		}
	}

	public void ShowInactive()
	{
		isActive = false;
		Animator.Play("Inactive");

		if (hovered)
		{
			SoundManager.PlayOneShot(deactivateSound, transform.position);
		}
	}

	public void ToggleIsActive()
	{
		if (isActive)
		{
			ShowInactive();
		}
		else
		{
			ShowActive();
		}
	}

	public void SetButtonListener(Button.ButtonClickedEvent action)
	{
		InitButtons();

		// Assigning the event replaces it whole, so listeners added earlier are lost;
		// ToggleIsActive is then added to the passed event object itself.
		button.onClick = action;
		button.onClick.AddListener(ToggleIsActive);
	}

	public void OnPointerExit()
	{
		hovered = false;

		// Leaving the button drops the preview and shows the real state again.
		if (isActive)
		{
			Animator.Play("Active");
		}
		else
		{
			Animator.Play("Inactive");
		}
	}

	public void OnPointerEnter()
	{
		hovered = true;

		// The preview shows the state a click would produce: an active prop previews Inactive, and
		// an inactive one previews Active.
		if (isActive)
		{
			Animator.Play("Preview Inactive");
		}
		else
		{
			Animator.Play("Preview Active");
		}
	}

	public void SetSounds(FMODAsset activeSound, FMODAsset deactiveSound)
	{
		activateSound = activeSound;
		deactivateSound = deactiveSound;
	}

	void OnDespawned()
	{
		SetVisible(true);
		ShowInactive();
	}
	#endregion
}
