/*
 * Editor panel for an animation action: it lists the patroller's level-editor clips in a dropdown
 * and stores the chosen clip name in the first animation slot. It can also set the action's
 * duration to whole multiples of that clip's length. Clip lists are built once per animation
 * library and cached statically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PatrolAnimationUi : PatrolActionUi<PatrolAnimation>
{
	[SerializeField]
	protected Dropdown AnimationMenu;

	[SerializeField]
	protected Toggle AnimationEventsToggle;

	private static readonly Dictionary<tk2dSpriteAnimation, List<Dropdown.OptionData>> clips = new Dictionary<tk2dSpriteAnimation, List<Dropdown.OptionData>>();

	private bool allowFitDuration;

	public override void Open(PatrolAnimation action)
	{
		base.Open(action);
		if (Action.Animations[0].IsNullOrEmpty())
		{
			SetAnimation(0);
		}
		// While this is false, FitDuration does nothing, so setting up the menu and toggle keeps
		// the saved duration; on a fresh panel, so does the SetAnimation above. Afterwards each
		// new pick resizes the duration to the clip length.
		allowFitDuration = false;
		UpdateAnimMenu();
		AnimationEventsToggle.isOn = action.AllowAnimationEvents;
		allowFitDuration = true;
	}

	private void UpdateAnimMenu()
	{
		AnimationMenu.options = Clips;
		AnimationMenu.SelectItem(Action.Animations[0]);
	}

	public void SetAnimation(int animIndex)
	{
		Action.Animations[0] = Clips[animIndex].text;
		Action.Name = "Play " + Action.Animations[0];
		FitDuration();
		NotifyChanges();
	}

	public void FitDuration()
	{
		if (allowFitDuration)
		{
			SetDuration(ClipDuration);
		}
	}

	public void AllowAnimationEvents(bool state)
	{
		Action.AllowAnimationEvents = state;
	}

	public void AddFitDuration()
	{
		SetDuration(Action.Duration + ClipDuration);
	}

	public void RemoveFitDuration()
	{
		float clipDuration = ClipDuration;
		if (Action.Duration > clipDuration)
		{
			SetDuration(Action.Duration - clipDuration);
		}
	}

	private float ClipDuration
	{
		get
		{
			if (Action.Animations[0].IsNullOrEmpty())
			{
				return 0f;
			}
			tk2dSpriteAnimationClip clipByName = Action.Patroller.Animator.AnimationLibrary.GetClipByName(Action.Animations[0]);
			// Length in seconds is frame count over frame rate, so 12 frames at 24 fps gives 0.5.
			return (float)clipByName.frames.Length / clipByName.fps;
		}
	}

	public List<Dropdown.OptionData> Clips
	{
		get
		{
			tk2dSpriteAnimation animationLibrary = Action.Patroller.Animator.AnimationLibrary;
			if (clips.ContainsKey(animationLibrary))
			{
				return clips[animationLibrary];
			}
			List<Dropdown.OptionData> list = new List<Dropdown.OptionData>();
			list.AddRange(from c in animationLibrary.clips.Where(delegate(tk2dSpriteAnimationClip c)
				{
					string internalName = c.name;
					if (!c.useableInLevelEditor)
					{
						return false;
					}
					return (!internalName.IsNullOrEmpty()) ? true : false;
				})
				select new Dropdown.OptionData(c.name));
			list.Sort((Dropdown.OptionData data, Dropdown.OptionData optionData) => string.Compare(data.text, optionData.text, StringComparison.Ordinal));
			// The cached list is shared by every panel for this library, and dropdown indices
			// passed to SetAnimation refer to this sorted order.
			clips[animationLibrary] = list;
			return list;
		}
	}

	public static PatrolAnimationUi Create()
	{
		PatrolAnimationUi patrolAnimationUi = UnityEngine.Object.Instantiate(Resources.Load<PatrolAnimationUi>("Prefabs/Patrol/PatrolAnimationUi"));
		SetParent(patrolAnimationUi.transform);
		return patrolAnimationUi;
	}
}
