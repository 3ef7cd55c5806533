/*
 * Keeps the in-level objective counters in sync with the EndGameCondition singleton. OnAwake
 * subscribes one refresh method per condition plus the static challenge events, and Start runs a
 * first refresh of all four. Each refresh writes a count, then shows or hides its panel depending
 * on whether that condition is being checked. Challenge results play a success or failure
 * animation and sound only while the HUD is active and the level isn't complete. DisplayNextLevel,
 * HideNextLevel and OnNextLevelHidden drive a separate next-level prompt, and continueVisible and
 * gotoNextLevel record its progress so Show, Hide and OnEnable can restore it.
 */
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;

public class ObjectiveHud : BaseComponent, IUiActivable
{
	/// <summary>
	/// Shared by every instance and by the three counter refreshes; each use sets Length to 0
	/// first, so only the new 'done/needed' text is produced.
	/// </summary>
	private static readonly StringBuilder TextBuilder = new StringBuilder();

	[SerializeField]
	private CanvasGroup group;

	[SerializeField]
	private GameObject zombiesPanel;

	[SerializeField]
	private GameObject humansPanel;

	[SerializeField]
	private GameObject killsPanel;

	[SerializeField]
	private GameObject targetsPanel;

	[SerializeField]
	private GameObject escapePanel;

	[SerializeField]
	private GameObject challengePanel;

	[SerializeField]
	private Animator challengeAnimation;

	[SerializeField]
	private SoundPlayer challengeSound;

	[SerializeField]
	private TextMeshProUGUI zombiesText;

	[SerializeField]
	private TextMeshProUGUI humansText;

	[SerializeField]
	private TextMeshProUGUI killsText;

	[SerializeField]
	private TextMeshProUGUI targetsText;

	[SerializeField]
	private TextMeshProUGUI escapeText;

	[SerializeField]
	public Animator animator;

	[SerializeField]
	public Animator nextLevelAnimator;

	public bool IsActive { get; private set; }

	/// <summary>
	/// Set once DisplayNextLevel has shown the prompt; never cleared in this class.
	/// </summary>
	private bool continueVisible;

	/// <summary>
	/// Set by HideNextLevel; tells OnNextLevelHidden to complete the level and stops Hide from
	/// replaying the prompt's hide animation.
	/// </summary>
	private bool gotoNextLevel;

	protected override void OnAwake()
	{
		// The HUD starts visible, so the first Show only restores alpha and plays no animation.
		IsActive = true;
		ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.OnChanged += UpdateZombiesObjective;
		ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.OnChanged += UpdateHumansObjective;
		ComponentSingleton<EndGameCondition>.Instance.KillTargetCondition.OnChanged += UpdateTargetsObjective;
		ComponentSingleton<EndGameCondition>.Instance.ZombiesEscapeCondition.OnChanged += UpdateEscapeObjective;
		EndGameCondition.OnChallengeComplete += OnChallengeCompleted;
		EndGameCondition.OnChallengeFail += OnChallengeFailed;
	}

	public IEnumerator Start()
	{
		// Waits until the end of the first frame before reading the conditions.
		yield return Wait.ForEndOfFrame;
		UpdateZombiesObjective();
		UpdateHumansObjective();
		UpdateTargetsObjective();
		UpdateEscapeObjective();
	}

	public void OnEnable()
	{
		if (continueVisible)
		{
			nextLevelAnimator.Play("Stay");
		}
	}

	public void OnDestroy()
	{
		EndGameCondition.OnChallengeComplete -= OnChallengeCompleted;
		EndGameCondition.OnChallengeFail -= OnChallengeFailed;
	}

	private void UpdateZombiesObjective()
	{
		zombiesText.text = ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.Alive.ToString();
	}

	private void UpdateHumansObjective()
	{
		humansText.text = ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Alive.ToString();
		if (ComponentSingleton<EndGameCondition>.Instance.IsChecking(ConditionCheckState.CheckHumanKills))
		{
			killsPanel.SetActive(true);
			TextBuilder.Length = 0;
			// Example: Dead 3 and KillNeeded 5 give '3/5'.
			TextBuilder.Append(ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Dead).Append('/').Append(ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.KillNeeded);
			killsText.text = TextBuilder.ToString();
		}
		else
		{
			killsPanel.SetActive(false);
		}
	}

	private void UpdateTargetsObjective()
	{
		if (ComponentSingleton<EndGameCondition>.Instance.IsChecking(ConditionCheckState.CheckTargetKills))
		{
			targetsPanel.SetActive(true);
			TextBuilder.Length = 0;
			TextBuilder.Append(ComponentSingleton<EndGameCondition>.Instance.KillTargetCondition.KilledTarget).Append('/').Append(ComponentSingleton<EndGameCondition>.Instance.KillTargetCondition.TotalTarget);
			targetsText.text = TextBuilder.ToString();
		}
		else
		{
			targetsPanel.SetActive(false);
		}
	}

	private void UpdateEscapeObjective()
	{
		if (ComponentSingleton<EndGameCondition>.Instance.IsChecking(ConditionCheckState.CheckZombiesEscape))
		{
			escapePanel.SetActive(true);
			TextBuilder.Length = 0;
			TextBuilder.Append(ComponentSingleton<EndGameCondition>.Instance.ZombiesEscapeCondition.EscapedZombies).Append('/').Append(ComponentSingleton<EndGameCondition>.Instance.ZombiesEscapeCondition.EscapeNeeded);
			escapeText.text = TextBuilder.ToString();
		}
		else
		{
			escapePanel.SetActive(false);
		}
	}

	private void OnChallengeCompleted()
	{
		StartCoroutine(PlayChallengeAnimation(true));
	}

	private void OnChallengeFailed()
	{
		StartCoroutine(PlayChallengeAnimation(false));
	}

	private IEnumerator PlayChallengeAnimation(bool completed)
	{
		yield return Wait.ForEndOfFrame;
		// Checked after the frame ends, so a challenge result that arrives while the HUD is
		// hidden, or once the level is complete, shows nothing.
		if (IsActive && !ComponentSingleton<EndGameCondition>.Instance.LevelComplete)
		{
			challengePanel.SetActive(true);
			// Gives the newly activated panel a frame before its animator receives the trigger.
			yield return Wait.ForEndOfFrame;
			challengeAnimation.SetTrigger((!completed) ? "Failed" : "Completed");
			// The sound parameter is 1 for success and 0 for failure.
			challengeSound.PlayWithParam("ChallengeSuccess", (float)((!completed) ? 0 : 1));
		}
	}

	public void OnNextLevelHidden()
	{
		nextLevelAnimator.gameObject.SetActive(false);
		// Only a hide started by HideNextLevel completes the level, and not while the game is
		// already ending.
		if (gotoNextLevel && !GameManager.Instance.GameEnding)
		{
			GameManager.Instance.OnCompleteLevel();
		}
	}

	public void DisplayNextLevel()
	{
		continueVisible = true;
		nextLevelAnimator.Play("Show");
	}

	public void HideNextLevel()
	{
		gotoNextLevel = true;
		nextLevelAnimator.Play("Hide");
	}

	public void Show()
	{
		group.alpha = 1f;
		if (!IsActive)
		{
			IsActive = true;
			animator.Play("Show");
			if (continueVisible)
			{
				nextLevelAnimator.Play("Show");
			}
		}
	}

	public void Hide()
	{
		if (IsActive)
		{
			IsActive = false;
			animator.Play("Hide");
			// Skipped once HideNextLevel has run, since that already played the prompt's hide
			// animation.
			if (continueVisible && !gotoNextLevel)
			{
				nextLevelAnimator.Play("Hide");
			}
		}
	}
}
