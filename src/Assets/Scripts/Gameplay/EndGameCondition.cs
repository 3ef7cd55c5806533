using System;
using UnityEngine;

/// <summary>
/// Provides all conditions to win, complete, lose or challenge.
/// Each condition is tracked an triggers an event to end the game.
/// A challenge can be completed or failed if the player completes all challenge rules or if it fails one.
/// A challenge is only active in main levels mode.
/// </summary>
[SerializeInEditor]
public sealed class EndGameCondition : ComponentSingleton<EndGameCondition>
{
    /// <summary>
    /// Condition for winning a level.
    /// </summary>
    public static Action OnWinLevel;

    /// <summary>
    /// Condition for completing a level.
    /// </summary>
    public static Action OnCompleteLevel;

    /// <summary>
    /// Condition for losing a level.
    /// </summary>
    public static Action OnLoseLevel;

    /// <summary>
    /// Condition for completing a challenge.
    /// </summary>
    public static Action OnChallengeComplete;

    /// <summary>
    /// Condition for failing a challenge.
    /// </summary>
    public static Action OnChallengeFail;

    // Timer for preventing instant end gamees.
    // When the level is loaded all spawned objects are moved from start position to their position and set their animations and status.
    // This timer prevents a end game from happening too fast so the game g=has time to perform all initializations before ending.
    private Timer startTimer;

    // Timer to check when to end the game.
    private Timer checkTimer;

    // The state of the end game conditions.
    [SerializeField, BitMask(typeof(ConditionCheckState))]
    private ConditionCheckState state = global::ConditionCheckState.None;



    /// <summary>
    /// Gets how the end game conditions will trigger the end game.
    /// </summary>
    [SerializeInEditor]
    public WinConditions WinConditions;

    /// <summary>
    /// Gets the kill human condition.
    /// </summary>
    [SerializeInEditor]
    public KillHumans KillHumanCondition
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the kill target condition.
    /// </summary>
    [SerializeInEditor]
    public KillTarget KillTargetCondition
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the zombie remaining condition.
    /// </summary>
    [SerializeInEditor]
    public ZombiesRemaining ZombiesRemainingCondition
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the zombie escape condition.
    /// </summary>
    [SerializeInEditor]
    public ZombiesEscape ZombiesEscapeCondition
    {
        get;
        private set;
    }


    /// <summary>
    /// Gets if the level has won.
    /// </summary>
    public bool LevelWon
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets if the level was completed.
    /// </summary>
    public bool LevelComplete
    {
        get;
        private set;
    }


    // Indicates the level should complete if the level was won. Overriden since some levels should not complete on win.
    private bool completeOnWin;

    // The status of the challenge.  
    private bool isChallengeAlreadyCompleted;
    private bool isChallengeAlreadyFailed;

    private bool gameOver;

    private Challenge challenge;


    #region Unity Methods

    /// <summary>
    /// The four conditions are built here rather than in Start, because StartChecking sets
    /// KillNeeded and EscapeNeeded on them and other components may register humans, zombies and
    /// targets before this component's Start runs.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();

        KillHumanCondition = new KillHumans();
        ZombiesRemainingCondition = new ZombiesRemaining();
        KillTargetCondition = new KillTarget();
        ZombiesEscapeCondition = new ZombiesEscape();

        // A loading fade deactivates this object, which stops LateUpdate so no end event can fire
        // during the scene transition.
        LoadingScreen.OnFadeStart += StopChecking;
    }

    /// <summary>
    /// The events are static and outlive this component, so they are cleared here; listeners must
    /// subscribe again for the next level.
    /// </summary>
    public void OnDestroy()
    {
        OnWinLevel = null;
        OnCompleteLevel = null;
        OnLoseLevel = null;

        OnChallengeComplete = null;
        OnChallengeFail = null;

        LoadingScreen.OnFadeStart -= StopChecking;
    }

    private void Start()
    {
        // Setup the start timer.
        startTimer.Duration = 0.25f;
        // Checking waits 0.25 s after Start so spawned objects can move into place and set their
        // state before an empty count ends the level.
        startTimer.Start();

        // Setup the check timer.
        checkTimer.Duration = 0.33f;
        // The check timer loops every 0.33 s, so conditions are evaluated about three times a
        // second rather than every frame.
        checkTimer.Unscaled = true;
        checkTimer.Loop = true;

        if (ComponentSingleton<LevelSettings>.Instance.LevelType == LevelType.Cutscene)
        {
            // A cutscene deactivates this object, so LateUpdate never runs and no win, complete or
            // lose event is raised.
            gameObject.SetActive(false);
        }
        else
        {
            StartChecking();
            // The challenge is only assigned outside cutscenes; LateUpdate reads it when deciding
            // whether to complete the level.
            challenge = ComponentSingleton<LevelSettings>.Instance.Challenge;
        }
    }

    protected override bool OverrideExecutionMode(out Execution.Mode mode)
    {
        mode = Execution.Mode.Play | Execution.Mode.Preview;
        return true;
    }

    private void StartChecking()
    {
        // Setup if the level should be completed on win.
        completeOnWin = ComponentSingleton<LevelSettings>.Instance.CompleteLevelOnWin;

        WinConditions = ComponentSingleton<LevelSettings>.Instance.WinConditions;

        // Enables the full kill humans condition if the setting allows it.
        if (ComponentSingleton<LevelSettings>.Instance.UseKillHumansConditions == true)
        {
            KillHumanCondition.KillNeeded = ComponentSingleton<LevelSettings>.Instance.KillHumansNeeded;
            AddCheck(ConditionCheckState.CheckHumanKills);
        }
        else
        {
            // With zero kills needed, KillHumans.IsCompleted is true from the start because Dead
            // >= 0 always holds.
            KillHumanCondition.KillNeeded = 0;
        }

        // Enables the full kill targets condition if the setting allows it.
        if (ComponentSingleton<LevelSettings>.Instance.UseKillTargetConditions == true)
        {
            AddCheck(ConditionCheckState.CheckTargetKills);
        }

        // Enables the full zombies remaining condition if the setting allows it.
        if (ComponentSingleton<LevelSettings>.Instance.UseZombiesRemainingConditions == true)
        {
            AddCheck(ConditionCheckState.CheckZombieCount);
        }

        // Enables the full zombies escape condition if the setting allows it.
        if (ComponentSingleton<LevelSettings>.Instance.UseZombiesEscapeConditions == true)
        {
            ZombiesEscapeCondition.EscapeNeeded = ComponentSingleton<LevelSettings>.Instance.ZombiesEscapeNeeded;
            AddCheck(ConditionCheckState.CheckZombiesEscape);
        }
        else
        {
            // With zero escapes needed, ZombiesEscape.IsCompleted is true from the start.
            ZombiesEscapeCondition.EscapeNeeded = 0;
        }
    }

    public void StopChecking()
    {
        gameObject.SetActive(false);
    }

    #endregion Unity Methods


    /// <summary>
    /// Adds a new condition to be checked.
    /// </summary>
    public void AddCheck(ConditionCheckState newState)
    {
        // The previous mask is kept so condition listeners are notified only when the mask
        // actually changes; adding a bit that is already set notifies nobody.
        ConditionCheckState state = this.state;

        this.state = (ConditionCheckState)BitMask.Add((int)this.state, (int)newState);

        UpdateChecks(state);
    }

    /// <summary>
    /// Removes a condition from being checked.
    /// </summary>
    public void RemoveCheck(ConditionCheckState newState)
    {
        ConditionCheckState state = this.state;

        this.state = (ConditionCheckState)BitMask.Remove((int)this.state, (int)newState);

        UpdateChecks(state);
    }

    private void UpdateChecks(ConditionCheckState previousState)
    {
        if (state != previousState)
        {
            // Update only raises each condition's OnChanged, so listeners can refresh when the set
            // of checked conditions changes.
            KillHumanCondition.Update();
            ZombiesRemainingCondition.Update();
            KillTargetCondition.Update();
            ZombiesEscapeCondition.Update();
        }
    }

    /// <summary>
    /// Determines if a condition is checking for win/lose.
    /// </summary>
    public bool IsChecking(ConditionCheckState check)
    {
        return BitMask.HasAll((int)state, (int)check);
    }



    #region Unity Methods

    private void LateUpdate()
    {
        // Only continue if the startTimer is completed.
        startTimer.IsComplete();

        // Nothing is checked while the start timer is still running.
        if (startTimer.Started)
        {
            return;
        }

        // Check if tehe check timer has started.
        if (checkTimer.Started == false)
        {
            checkTimer.Start();
        }

        // Perform the check actions when the time is completed.
        if (checkTimer.IsComplete() == false)
        {
            // Between check timer ticks nothing is evaluated.
            return;
        }

        // Do not check if no condition is set.
        if (state == ConditionCheckState.None || gameOver)
        {
            // gameOver is set only by CompleteLevel and LoseLevel. A win leaves it unset, so
            // checks continue after a win and the level can still complete later.
            return;
        }

        // Do check for all individuals conditions.
        bool checkHuman = IsChecking(ConditionCheckState.CheckHumanKills);
        bool checkTarget = IsChecking(ConditionCheckState.CheckTargetKills);
        bool checkEscape = IsChecking(ConditionCheckState.CheckZombiesEscape);

        // Get the remaining condition state, completed or not.
        bool isRemainingCompleted = ZombiesRemainingCondition.IsCompleted();

        // Get the challenge conditions.
        bool isChallengeCompleted = IsChallengeCompleted();
        // Both challenge checks run on every tick, even when their results go unused, because they
        // raise the challenge events the first time a result appears.
        bool isChallengeFailed = IsChallengeFailed();

        // Check if the conditions are still being tracked or are completed.
        if (checkHuman || checkTarget || checkEscape)
        {
            bool human = KillHumanCondition.IsCompleted();
            bool target = KillTargetCondition.IsCompleted();
            bool escape = ZombiesEscapeCondition.IsCompleted();

            // A condition that is not checked counts as done, so BothCompleted waits only on the
            // active conditions.
            bool completedHuman = checkHuman == false || human;
            bool completedTarget = checkTarget == false || target;
            bool completedEscape = checkEscape == false || escape;
            // completeOnWin, or having no zombies left, turns a win into a completion.
            bool completeLevel = completeOnWin || isRemainingCompleted;

            if (completeLevel == false)
            {
                bool canCompleteChallenge = challenge.AllowChallengeCompleted;
                bool canFailChallenge = challenge.AllowChallengeFailed;

                // Allows winning or failing the challenge.
                if ((canCompleteChallenge && canFailChallenge) || (canCompleteChallenge == false && canFailChallenge == false))
                {
                    // This branch also covers the case where both flags are false. In a Main level
                    // the challenge methods then return true, so the level completes once no
                    // humans are alive. Outside Main both return false, so completeLevel stays
                    // false.
                    completeLevel = (isChallengeCompleted || isChallengeFailed) && KillHumanCondition.Alive == 0;
                }
                // Allows only completing the challenge.
                else if (canCompleteChallenge)
                {
                    // For example, with a completed challenge and one human still alive,
                    // completeLevel is false and the best result is a win.
                    completeLevel = isChallengeCompleted && KillHumanCondition.Alive == 0;
                }
                // Allows only failing the challenge.
                else
                {
                    completeLevel = isChallengeFailed && KillHumanCondition.Alive == 0;
                }
            }

            // Check if all checking conditions are completed.
            if (completedHuman && completedTarget && completedEscape && completeLevel)
            {
                // Returning here skips both the win check and the lose check for this tick.
                CompleteLevel();
                return;
            }

            // Default to false.
            bool canWinLevel = false;

            // Check if all the end conditions have been met.
            switch (WinConditions)
            {
                case global::WinConditions.AnyCompleted:
                    // With AnyCompleted, only conditions that are actively checked count. An
                    // unchecked condition treated as done above cannot trigger a win on its own.
                    canWinLevel = (checkHuman && human) || (checkTarget && target) || (checkEscape && escape);
                    break;

                case global::WinConditions.BothCompleted:
                    canWinLevel = completedHuman && completedTarget && completedEscape;
                    break;
            }

            // Lets try to either complete the level or win it.
            if (canWinLevel)
            {
                // If the completeLevel variable is set, it will complete and not win.
                if (completeLevel)
                {
                    // This is reached with AnyCompleted when some conditions are still unmet but
                    // completion is forced by settings or by the challenge.
                    CompleteLevel();
                }
                else
                {
                    // WinLevel does not set gameOver, so this branch runs again on later ticks
                    // while the win holds.
                    WinLevel();
                }
            }
        }

        // Lose if no zombies remain.
        if (IsChecking(ConditionCheckState.CheckZombieCount) && isRemainingCompleted)
        {
            // This also runs in the same tick after a win. LoseLevel ignores the call once
            // LevelWon or LevelComplete is set.
            LoseLevel();
        }
    }

    #endregion Unity Methods


    #region Challenges

    /// <summary>
    /// Checks if the level as has been completed with the challenge.
    /// Challenges are limited to main mode.
    /// </summary>
    private bool IsChallengeCompleted()
    {
        if (ComponentSingleton<LevelSettings>.Instance.LevelType != LevelType.Main)
        {
            // Outside Main levels the challenge never completes, so it never forces a level
            // completion.
            return false;
        }

        if (challenge.AllowChallengeCompleted)
        {
            // The event fires only on the first tick that reports completion, but the return value
            // follows the challenge on every tick.
            bool isChallengeCompleted = challenge.IsCompleted();

            if (isChallengeCompleted && isChallengeAlreadyCompleted == false)
            {
                isChallengeAlreadyCompleted = true;

                if (OnChallengeComplete != null)
                {
                    OnChallengeComplete();
                }
            }

            return isChallengeCompleted;
        }
        else
        {
            // A challenge that cannot be completed counts as completed here. This is what lets a
            // both-false challenge complete on Alive == 0 alone.
            return true;
        }
    }

    /// <summary>
    /// Checks if the level as has been failed with the challenge.
    /// Challenges can only be used in main mode.
    /// </summary>
    private bool IsChallengeFailed()
    {
        if (ComponentSingleton<LevelSettings>.Instance.LevelType != LevelType.Main)
        {
            return false;
        }

        if (challenge.AllowChallengeFailed)
        {
            bool isChallengeFailed = challenge.IsFailed();

            if (isChallengeFailed && isChallengeAlreadyFailed == false)
            {
                isChallengeAlreadyFailed = true;

                if (OnChallengeFail != null)
                {
                    OnChallengeFail();
                }
            }

            return isChallengeFailed;
        }
        else
        {
            // A challenge that cannot be failed counts as failed here, for the same reason.
            return true;
        }
    }

    #endregion Challenges



    // Compleetes the current level.
    public void CompleteLevel()
    {
        // gameOver stops all later checks, and LevelComplete makes any later LoseLevel a no-op.
        gameOver = true;
        LevelComplete = true;

        if (OnCompleteLevel != null)
        {
            OnCompleteLevel();
        }
    }

    // Wins the current level.
    public void WinLevel()
    {
        LevelWon = true;

        if (OnWinLevel != null)
        {
            OnWinLevel();
        }
    }

    // Loses the current level.
    public void LoseLevel()
    {
        // A lose is ignored once the level is won or completed. A lose also sets LevelComplete, so
        // LevelComplete alone does not tell a completion from a loss.
        if (LevelWon || LevelComplete)
        {
            return;
        }

        gameOver = true;
        LevelComplete = true;

        if (OnLoseLevel != null)
        {
            OnLoseLevel();
        }
    }
}
