/*
 * Timeline step that force-plays the first named clip from the patroller's animation library.
 * While the step lasts longer than the clip, it replays the clip. On completion it stops the
 * animator and turns animation events back on.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class PatrolAnimation : PatrolAction
{
	public List<string> Animations;

	public bool AllowAnimationEvents;

	/// <summary>
	/// Only the first entry of Animations is used, and the clip is looked up again on every access.
	/// </summary>
	private tk2dSpriteAnimationClip currentClip => Patroller.Animator.AnimationLibrary.GetClipByName(Animations[0]);

	public override bool Resizable => true;

	public override void OnCreate()
	{
		Name = "Play";
		Duration = 0f;
		Animations = new List<string>(1)
		{
			string.Empty
		};
	}

	protected override void OnStart()
	{
		Patroller.SetRendererActive(active: true);
		Patroller.Animator.EnableAnimationEvents(AllowAnimationEvents);
		Patroller.Mover.Stop();
		if (currentClip == null)
		{
			Debug.LogWarning("Patrol Animation is missing a clip - skipping.");
		}
		else
		{
			Patroller.Animator.ForcePlay(currentClip);
		}
	}

	protected override void OnUpdate()
	{
		// Replays only when grounded, when the step outlasts one pass of the clip, and when the
		// clip has stopped; a 3-second step with a 1-second clip therefore loops it.
		if (!(currentClip == null) && Patroller.Mover.IsGrounded && Duration > currentClip.Duration && !Patroller.Animator.IsPlaying(currentClip))
		{
			Patroller.Animator.ForcePlay(currentClip);
		}
	}

	protected override bool OnComplete()
	{
		Patroller.Animator.Stop();
		Patroller.Animator.EnableAnimationEvents(true);
		return true;
	}

	public override void OpenEditor()
	{
		PatrolAnimationUi.Create().Open(this);
	}
}
