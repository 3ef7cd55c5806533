/*
 * Marks a spawned object as an end-of-level, challenge or achievement target and carries out the
 * configured effects when it dies. OnGameObjectDeserialized registers it with the health bar,
 * end-game condition and selection manager and starts a one-frame-delayed camera follow;
 * KillTarget applies each death option independently; OnDisable and OnDestroy undo the
 * registrations, and OnDespawned also resets the options.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

[SerializeInEditor("Target")]
public class EndGameTarget : BaseComponent, ISelectable, IDeserializable
{
	[SerializeField]
	private Transform root;

	[SerializeField]
	private Health health;

	[SerializeInEditor("End Level Target")]
	public bool RegisterAsTarget;

	[SerializeInEditor("Register Health Bar")]
	public bool ShowHealthBar;

	[SerializeInEditor("Challenge Target")]
	public bool ChallengeTarget;

	[SerializeInEditor("Lose Level On Death")]
	public bool LoseLevelOnDeath;

	[SerializeInEditor("Achievement Target", true, false, true)]
	public bool AchievementTarget;

	[SerializeInEditor("Achievement Id")]
	public AchievementType AchievementId;

	[SerializeInEditor("Focus On Death")]
	public bool FocusOnDeath;

	[SerializeInEditor("Focus Zoom")]
	public float DeathFocusZoom = 10f;

	[SerializeInEditor("Focus Time")]
	public float DeathFocusTime = 1f;

	[SerializeInEditor("Reset Time On Death")]
	public bool ResetTimeOnDeath;

	[SerializeInEditor("Change Sound On Death")]
	public bool ChangeSoundOnDeath;

	[SerializeInEditor("Camera Follow Target")]
	public bool CameraFollowTarget;

	[SerializeInEditor("Follow Offset")]
	public Vector2 FollowOffset;

	[SerializeInEditor("Follow Zoom")]
	public float FollowZoom = 10f;

	public Transform Root
	{
		get
		{
			return root;
		}
	}

	/// <summary>
	/// Options are independent, so one target can both count for the level and lose it. Focus, time
	/// reset and sound change clear their own flag so a second call does not repeat them; the other
	/// options act on every call.
	/// </summary>
	public void KillTarget()
	{
		if (RegisterAsTarget)
		{
			ComponentSingleton<EndGameCondition>.Instance.KillTargetCondition.Kill(base.gameObject);
		}
		if (ChallengeTarget)
		{
			// Logs an error rather than throwing when the level's challenge has no KillTargetRule.
			KillTargetRule rule = ComponentSingleton<LevelSettings>.Instance.Challenge.GetRule<KillTargetRule>();
			if (rule != null)
			{
				rule.RegisterKilledTarget();
			}
			else
			{
				UnityEngine.Debug.LogError("Kill Target is not set or null");
			}
		}
		if (LoseLevelOnDeath)
		{
			ComponentSingleton<EndGameCondition>.Instance.LoseLevel();
		}
		if (FocusOnDeath)
		{
			FocusOnDeath = false;
			ComponentSingleton<CameraScroll>.Instance.LooAt(base.transform, DeathFocusTime, false, false, Ease.InOutCirc);
			ComponentSingleton<CameraZoom>.Instance.SetZoom(DeathFocusZoom, DeathFocusTime, false, false, Ease.InOutCirc);
		}
		if (ResetTimeOnDeath)
		{
			ResetTimeOnDeath = false;
			ComponentSingleton<TimeManager>.Instance.ForceTimeScale(1f);
		}
		if (ChangeSoundOnDeath)
		{
			ChangeSoundOnDeath = false;
			ComponentSingleton<MusicPlayer>.Instance.SetBossDeath(true);
		}
		if (AchievementTarget)
		{
			ComponentSingleton<AchievementManager>.Instance.UnlockAchievement(AchievementId);
		}
	}

	protected override bool OverrideExecutionMode(out Execution.Mode mode)
	{
		mode = Execution.Mode.Play | Execution.Mode.Preview;
		return false;
	}

	public void OnDisable()
	{
		// Unregisters only while the selection manager still exists and the application is not
		// closing.
		if (base.CanExecute && RegisterAsTarget && !ApplicationClosing && ComponentSingleton<CharacterSelectionManager>.HasInstance())
		{
			ComponentSingleton<CharacterSelectionManager>.Instance.UnregisterSelection(SelectionType.Target, this);
		}
	}

	public void OnDeserialized()
	{
	}

	/// <summary>
	/// Does nothing unless the component can execute in the current mode; the registrations made
	/// here are paired with OnDisable and OnDespawned.
	/// </summary>
	public virtual void OnGameObjectDeserialized()
	{
		if (!base.CanExecute)
		{
			return;
		}
		if (ShowHealthBar)
		{
			ComponentSingleton<HealthBar>.Instance.Register(health);
		}
		if (RegisterAsTarget)
		{
			ComponentSingleton<EndGameCondition>.Instance.KillTargetCondition.Add(base.gameObject);
			ComponentSingleton<CharacterSelectionManager>.Instance.RegisterSelection(SelectionType.Target, this);
		}
		StartCoroutine(FollowTarget());
	}

	private IEnumerator FollowTarget()
	{
		// Waits one frame before touching the camera.
		yield return null;
		if (CameraFollowTarget)
		{
			// Places the camera at the target plus FollowOffset before following starts, then
			// follows in Update without rotation.
			ComponentSingleton<CameraManager>.Instance.Scroll.Position = base.transform.position + (Vector3)FollowOffset;
			Follower follower = ComponentSingleton<CameraManager>.Instance.Follow(base.transform);
			follower.UpdateMode = Follower.Mode.Update;
			follower.FollowRotation = false;
			ComponentSingleton<CameraManager>.Instance.Zoom.SetZoom(FollowZoom, false);
		}
	}

	private void OnDespawned()
	{
		// Unregisters from the health bar only if one still exists, then resets every option;
		// DeathFocusZoom and DeathFocusTime go to 0, not their field defaults.
		if (ShowHealthBar && ComponentSingleton<HealthBar>.HasInstance())
		{
			ComponentSingleton<HealthBar>.Instance.Unregister(health);
		}
		FocusOnDeath = false;
		RegisterAsTarget = false;
		ShowHealthBar = false;
		ChallengeTarget = false;
		LoseLevelOnDeath = false;
		AchievementTarget = false;
		AchievementId = (AchievementType)(-1);
		ChangeSoundOnDeath = false;
		DeathFocusZoom = 0f;
		DeathFocusTime = 0f;
	}

	public void OnDestroy()
	{
		// Skips cleanup while a scene is loading or the application is closing.
		if (base.CanExecute && !SceneLoader.IsLoading && !ApplicationClosing)
		{
			OnDespawned();
		}
	}
}
