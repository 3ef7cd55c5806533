using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static SceneParts;

public class WinLoseTests : EngineTest
{
    public WinLoseTests()
    {
        // Static events outlive the objects of earlier tests: not every listener leaves them when destroyed.
        EndGameCondition.OnWinLevel = EndGameCondition.OnLoseLevel = EndGameCondition.OnCompleteLevel = null;
        LoadingScreen.OnFadeOver = null;
        LoadingScreen.OnFadeStart = null;
    }

    internal static void CreateMutationSelector()
    {
        var contamination = ScriptableObject.CreateInstance<ContaminationMutation>();
        contamination.Type = MutationType.Contamination;
        var config = ScriptableObject.CreateInstance<MutationsConfigAsset>();
        config.MutationConfig = new MutationsConfig();
        foreach (string field in new[] { "baseConfigs", "blockerConfigs", "tankConfigs", "climberConfigs" })
            Set(config.MutationConfig, field, new MutationConfigDictionary());
        Create<MutationSelector>("MutationSelector", null, ("Mutations", new List<CharacterMutation> { contamination }), ("MutationsConfig", config));
    }

    // The game scene's level settings (loaded, its camera wiring left out: Start is not run) and a mutation selector with nothing left.
    private static LevelSettings CreateLevel(Action<LevelSettings> configure)
    {
        CreateMutationSelector();
        var go = new GameObject("LevelSettings");
        go.SetActive(false);
        LevelSettings settings = go.AddComponent<LevelSettings>();
        settings.enabled = false;
        configure(settings);
        go.SetActive(true);
        settings.Challenge.Initialize(); // what LevelSettings.Initialize hooks on the loading screen's fade-over
        return settings;
    }

    [Fact]
    public void LevelWhoseZombiesAreAllGoneEndsLost()
    {
        CreateLevel(settings => settings.LevelType = LevelType.Normal);
        EndGameCondition condition = Create<EndGameCondition>("EndGameCondition", null);
        var zombie = new GameObject("Zombie");
        condition.ZombiesRemainingCondition.Add(zombie);
        bool lost = false;
        EndGameCondition.OnLoseLevel += () => lost = true;

        EngineLoop.Run(60);
        Assert.False(condition.LevelComplete);

        condition.ZombiesRemainingCondition.Kill(zombie);
        EngineLoop.Run(30);

        Assert.True(lost);
        Assert.True(condition.LevelComplete);
        Assert.False(condition.LevelWon);
    }

    [Fact]
    public void LevelWhoseWinConditionIsMetEndsWonThenCompletesWhenItsZombiesAreGone()
    {
        CreateLevel(settings => settings.UseKillTargetConditions = true);
        EndGameCondition condition = Create<EndGameCondition>("EndGameCondition", null);
        GameObject zombie = new GameObject("Zombie"), target = new GameObject("Target");
        condition.ZombiesRemainingCondition.Add(zombie);
        condition.KillTargetCondition.Add(target);
        int won = 0, completed = 0, lost = 0;
        EndGameCondition.OnWinLevel += () => won++;
        EndGameCondition.OnCompleteLevel += () => completed++;
        EndGameCondition.OnLoseLevel += () => lost++;
        EngineLoop.Run(60);
        Assert.Equal(0, won);

        condition.KillTargetCondition.Kill(target);
        EngineLoop.Run(30);
        Assert.True(condition.LevelWon);
        Assert.False(condition.LevelComplete);
        Assert.True(won > 0);

        condition.ZombiesRemainingCondition.Kill(zombie);
        EngineLoop.Run(30);
        Assert.Equal((1, 0), (completed, lost));
        Assert.True(condition.LevelComplete);
    }

    private static Challenge ChallengeOf(ChallengeRule rule)
    {
        var challenge = new Challenge();
        challenge.Rules.Add(rule.GetType(), rule);
        challenge.Initialize();
        return challenge;
    }

    private static (bool completed, bool failed)[] Verdicts(params Challenge[] challenges)
    {
        return challenges.Select(challenge => (challenge.IsCompleted(), challenge.IsFailed())).ToArray();
    }

    [Fact]
    public void ChallengeRulesOnTheLevelCountsPassWhenKeptAndFailWhenBroken()
    {
        CreateLevel(settings => settings.LevelType = LevelType.Main);
        EndGameCondition condition = Create<EndGameCondition>("EndGameCondition", null);
        ZombiesRemaining zombies = condition.ZombiesRemainingCondition;
        var zombie = new GameObject("Zombie");
        zombies.Add(zombie);
        zombies.Add(new GameObject("Zombie"));
        condition.KillHumanCondition.AddFake();
        Challenge[] challenges =
        {
            ChallengeOf(new DontLoseZombieRule { Count = 0 }), ChallengeOf(new ZombieCountRule { Count = 2 }),
            ChallengeOf(new WakeZombieRule { Count = 1 }), ChallengeOf(new KillHumansRule { KillAll = true }),
        };
        Assert.Equal(new[] { (true, false), (true, false), (false, false), (false, false) }, Verdicts(challenges));

        zombies.Kill(zombie);
        zombies.WakeZombie();
        condition.KillHumanCondition.RemoveFake();

        Assert.Equal(new[] { (false, true), (false, false), (true, false), (true, false) }, Verdicts(challenges));
    }

    [Fact]
    public void ChallengeRulesOnWhatThePlayerDoesPassWhenKeptAndFailWhenBroken()
    {
        var avoid = new DontUseMutationsRule();
        avoid.MutationsToAvoid.Add(MutationType.Contamination);
        var limited = new LimitedMutationsUseRule();
        limited.MutationLimits[MutationType.Contamination] = 1;
        var trigger = new TriggerRule { Count = 1 };
        var target = new KillTargetRule { Count = 1 };
        Challenge[] challenges =
        {
            ChallengeOf(avoid), ChallengeOf(limited), ChallengeOf(new UserTimeRule { AllowPause = false }),
            ChallengeOf(trigger), ChallengeOf(target),
        };
        Assert.Equal(new[] { (true, false), (true, false), (true, false), (false, false), (false, false) }, Verdicts(challenges));

        MutationSelector.OnMutationApplied(MutationType.Contamination);
        Assert.Equal((true, false), Verdicts(challenges[1])[0]);
        MutationSelector.OnMutationApplied(MutationType.Contamination);
        TimeHud.OnUserChangeTime(0f);
        trigger.RegisterTrigger();
        target.RegisterKilledTarget();

        Assert.Equal(new[] { (false, true), (false, true), (false, true), (true, false), (true, false) }, Verdicts(challenges));
    }
}
