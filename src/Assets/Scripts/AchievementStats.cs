/*
 * Tracks gameplay counters for achievements and Steam stats, and unlocks achievements when a count
 * or timing threshold is reached. Gameplay code and the AchievementTracker component call the Add
 * and Reset methods, and the static constructor subscribes to mutation, progression, level-loss
 * and scene-load events the first time the class is touched. Counter changes made by the Add and
 * event methods go through SetField, which refuses changes during cutscenes and otherwise asks
 * AchievementManager to store. Load fills the counters from Steam and Save writes them back.
 * Unlocks and lock checks are delegated to AchievementManager.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AchievementStats
{
    /// <summary>
    /// Thresholds for the burst counters below. Each burst counter is zeroed by its matching Reset
    /// method, so the count runs from the last reset rather than over the whole game.
    /// </summary>
    public const int KamikazeCountNeeded = 4;
    public const int ScreamedCountNeeded = 6;
    public const int AttractedCountNeeded = 12;
    /// <summary>
    /// Compared against the timespan given to CheckFallTimer.
    /// </summary>
    public const int ZombieFallTime = 10;
    public const int DashKillNeeded = 7;
    /// <summary>
    /// FastFood settings: the size of the eaten-human timestamp list and the number of seconds its
    /// newest and oldest entries may be apart.
    /// </summary>
    public const int HumanKillTimingNeeded = 10;
    public const float HumanKillDuration = 15f;

    /// <summary>
    /// Means no zombie has died since the last scene load or Reset, so OnLoseLevel can't act on a
    /// previous level's final death type.
    /// </summary>
    private const DamageType NoDeathType = (DamageType)(-1);

    /// <summary>
    /// Burst counters. Save never sends them to Steam; they exist only for threshold checks.
    /// </summary>
    private static int lastExplostionCount;
    private static int lastScreamedCount;
    private static int lastAttractedZombieCount;
    /// <summary>
    /// Lifetime totals that Save and Load mirror to the Steam stats of matching names.
    /// </summary>
    private static int killedHumans;
    private static int killedZombies;
    private static int collectedDna;
    private static int collectedBarrels;
    private static int usedContaminations;
    private static int destroyedWalls;
    private static int paintedBlood;
    private static int destroyedDoors;
    private static int killedCops;
    private static int eatenHumans;
    private static int levelsCompletion;
    private static int challengesCompletion;
    private static int fallenZombies;
    private static float creditTime;
    private static DamageType lastZombieDeathType;
    /// <summary>
    /// Time.timeSinceLevelLoad values of recent eaten humans, oldest first, used for the FastFood
    /// window.
    /// </summary>
    private static readonly LinkedList<float> KilledHumansTiming;

    /// <summary>
    /// Runs once, on first access to the class, so each event handler is subscribed a single time.
    /// </summary>
    static AchievementStats()
    {
        KilledHumansTiming = new LinkedList<float>();
        MutationSelector.OnGainDna += OnGainDna;
        MutationSelector.OnUseNonDnaMutation += OnUseNonDnaMutation;
        PlayerProgression.OnSaveProgression += UpdatePlayerProgression;
        EndGameCondition.OnLoseLevel += OnLoseLevel;
        SceneLoader.OnLoadScene += OnLoadScene;
    }

    private static void OnLoadScene()
    {
        // Clears the remembered death type so a sacrifice in an earlier level can't unlock
        // LastSacrifice in the next.
        lastZombieDeathType = NoDeathType;
    }

    /// <summary>
    /// Without an initialized Steam API nothing is written. This method only sets the values and
    /// does not commit them itself.
    /// </summary>
    public static void Save()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }
        Steamworks.SteamUserStats.SetStat("killed_humans", killedHumans);
        Steamworks.SteamUserStats.SetStat("killed_zombies", killedZombies);
        Steamworks.SteamUserStats.SetStat("collected_dna", collectedDna);
        Steamworks.SteamUserStats.SetStat("collected_barrels", collectedBarrels);
        Steamworks.SteamUserStats.SetStat("used_contaminations", usedContaminations);
        Steamworks.SteamUserStats.SetStat("destroyed_walls", destroyedWalls);
        Steamworks.SteamUserStats.SetStat("painted_blood", paintedBlood);
        Steamworks.SteamUserStats.SetStat("destroyed_doors", destroyedDoors);
        Steamworks.SteamUserStats.SetStat("killed_cops", killedCops);
        Steamworks.SteamUserStats.SetStat("eaten_humans", eatenHumans);
        Steamworks.SteamUserStats.SetStat("levels_completion", levelsCompletion);
        Steamworks.SteamUserStats.SetStat("challenges_completion", challengesCompletion);
        Steamworks.SteamUserStats.SetStat("fallen_zombies", fallenZombies);
        Steamworks.SteamUserStats.SetStat("credit_time", creditTime);
    }

    public static void Load()
    {
        // Reset runs before the Steam check, so without Steam every counter is zero instead of
        // keeping old values; the burst counters and FastFood timestamps are cleared either way.
        Reset();
        if (!SteamManager.Initialized)
        {
            return;
        }
        Steamworks.SteamUserStats.GetStat("killed_humans", out killedHumans);
        Steamworks.SteamUserStats.GetStat("killed_zombies", out killedZombies);
        Steamworks.SteamUserStats.GetStat("collected_dna", out collectedDna);
        Steamworks.SteamUserStats.GetStat("collected_barrels", out collectedBarrels);
        Steamworks.SteamUserStats.GetStat("used_contaminations", out usedContaminations);
        Steamworks.SteamUserStats.GetStat("destroyed_walls", out destroyedWalls);
        Steamworks.SteamUserStats.GetStat("painted_blood", out paintedBlood);
        Steamworks.SteamUserStats.GetStat("destroyed_doors", out destroyedDoors);
        Steamworks.SteamUserStats.GetStat("killed_cops", out killedCops);
        Steamworks.SteamUserStats.GetStat("eaten_humans", out eatenHumans);
        Steamworks.SteamUserStats.GetStat("levels_completion", out levelsCompletion);
        Steamworks.SteamUserStats.GetStat("challenges_completion", out challengesCompletion);
        Steamworks.SteamUserStats.GetStat("fallen_zombies", out fallenZombies);
        Steamworks.SteamUserStats.GetStat("credit_time", out creditTime);
    }

    /// <summary>
    /// Writes fields directly instead of going through SetField, so it also works during cutscenes
    /// and requests no storing.
    /// </summary>
    public static void Reset()
    {
        KilledHumansTiming.Clear();
        lastExplostionCount = 0;
        lastScreamedCount = 0;
        lastAttractedZombieCount = 0;
        killedHumans = 0;
        eatenHumans = 0;
        killedCops = 0;
        killedZombies = 0;
        fallenZombies = 0;
        usedContaminations = 0;
        collectedDna = 0;
        collectedBarrels = 0;
        destroyedWalls = 0;
        destroyedDoors = 0;
        paintedBlood = 0;
        levelsCompletion = 0;
        challengesCompletion = 0;
        creditTime = 0f;
        lastZombieDeathType = NoDeathType;
    }

    public static void ResetExplosionCount()
    {
        lastExplostionCount = 0;
    }

    public static void ResetScreamedCount()
    {
        lastScreamedCount = 0;
    }

    public static void ResetAttractedCount()
    {
        lastAttractedZombieCount = 0;
    }

    public static void AddKilledHuman()
    {
        IncrementField(ref killedHumans);
    }

    public static void AddExplodedHuman()
    {
        // Order matters: once Kamikaze is unlocked the counter stops growing, and during a
        // cutscene IncrementField returns false so nothing is counted or unlocked. Example: after
        // ResetExplosionCount, the fourth exploded human brings the count to 4 and unlocks.
        if (IsAchievementLocked(AchievementType.Kamikaze)
            && IncrementField(ref lastExplostionCount)
            && lastExplostionCount >= KamikazeCountNeeded)
        {
            UnlockAchievement(AchievementType.Kamikaze);
        }
    }

    public static void AddScreamedHuman()
    {
        // Same pattern: the sixth screamed human since ResetScreamedCount unlocks Scream.
        if (IsAchievementLocked(AchievementType.Scream)
            && IncrementField(ref lastScreamedCount)
            && lastScreamedCount >= ScreamedCountNeeded)
        {
            UnlockAchievement(AchievementType.Scream);
        }
    }

    public static void AddAttractedZombie()
    {
        // Same pattern: the twelfth attracted zombie since ResetAttractedCount unlocks
        // ZombieCentipede.
        if (IsAchievementLocked(AchievementType.ZombieCentipede)
            && IncrementField(ref lastAttractedZombieCount)
            && lastAttractedZombieCount >= AttractedCountNeeded)
        {
            UnlockAchievement(AchievementType.ZombieCentipede);
        }
    }

    public static void AddEatenHuman()
    {
        IncrementField(ref eatenHumans);
        // The FastFood check runs even when a cutscene refused the increment.
        CheckFastFoodAchievement();
    }

    public static void AddKilledCop()
    {
        IncrementField(ref killedCops);
    }

    /// <summary>
    /// Every zombie death is counted, and fall deaths are counted a second time in fallenZombies.
    /// The damage type is kept for the LastSacrifice check in OnLoseLevel.
    /// </summary>
    public static void AddKilledZombies(DamageType damageType)
    {
        IncrementField(ref killedZombies);
        if (damageType == DamageType.Fall)
        {
            IncrementField(ref fallenZombies);
        }
        lastZombieDeathType = damageType;
    }

    /// <summary>
    /// Once FastFood is unlocked no timestamps are recorded. Each eaten human appends the current
    /// level time; when the list reaches HumanKillTimingNeeded entries the oldest is dropped, so
    /// from then on it holds nine timestamps and the check compares the newest with the oldest of
    /// those. Example: eats at seconds 0, 2, ... 18; on the tenth eat the 0 is dropped and 18 - 2 =
    /// 16 &gt; 15, so no unlock.
    /// </summary>
    private static void CheckFastFoodAchievement()
    {
        if (!IsAchievementLocked(AchievementType.FastFood))
        {
            return;
        }
        var enoughKills = false;
        KilledHumansTiming.AddLast(Time.timeSinceLevelLoad);
        if (KilledHumansTiming.Count >= HumanKillTimingNeeded)
        {
            KilledHumansTiming.RemoveFirst();
            enoughKills = true;
        }
        if (enoughKills && KilledHumansTiming.Last.Value - KilledHumansTiming.First.Value <= HumanKillDuration)
        {
            UnlockAchievement(AchievementType.FastFood);
        }
    }

    /// <summary>
    /// Returns true when the caller can stop timing: LongFall is already unlocked, or the fall has
    /// lasted ZombieFallTime (10) or more, in which case it unlocks now. False means keep timing.
    /// </summary>
    public static bool CheckFallTimer(float timespan)
    {
        if (!IsAchievementLocked(AchievementType.LongFall))
        {
            return true;
        }
        if (timespan >= ZombieFallTime)
        {
            UnlockAchievement(AchievementType.LongFall);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlocks LastSacrifice when the level is lost with no zombies alive, at least one dead, and
    /// the latest zombie death since the scene loaded was a sacrifice.
    /// </summary>
    private static void OnLoseLevel()
    {
        if (GameManager.Instance != null
            && ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.Alive == 0
            && ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.Dead > 0
            && lastZombieDeathType == DamageType.Sacrifice)
        {
            UnlockAchievement(AchievementType.LastSacrifice);
        }
    }

    private static void OnGainDna(int dna, int dnaMax, int prevDna)
    {
        // Only gains count: prevDna 5 to dna 8 adds 3, while spending (8 to 5) adds nothing.
        var gained = dna - prevDna;
        if (gained > 0)
        {
            IncrementField(ref collectedDna, gained);
        }
    }

    public static void AddCollectedBarrel()
    {
        IncrementField(ref collectedBarrels);
    }

    public static void AddCreditTime()
    {
        // Adds 1 per call, so the size of credit_time depends on how often callers invoke it.
        IncrementField(ref creditTime);
    }

    private static void OnUseNonDnaMutation(MutationType mutationType, int count)
    {
        if (mutationType == MutationType.Contamination)
        {
            IncrementField(ref usedContaminations);
        }
    }

    /// <summary>
    /// Overwrites with the totals passed by the progression event instead of adding to them.
    /// </summary>
    private static void UpdatePlayerProgression(int levels, int challenges)
    {
        SetField(ref levelsCompletion, levels);
        SetField(ref challengesCompletion, challenges);
    }

    public static void AddDestroyedWall()
    {
        IncrementField(ref destroyedWalls);
    }

    public static void AddPaintedBlood()
    {
        IncrementField(ref paintedBlood);
    }

    public static void AddDestroyedDoor()
    {
        IncrementField(ref destroyedDoors);
    }

    /// <summary>
    /// Returns false, leaving the field unchanged, when SetField refuses a change during a
    /// cutscene; the burst counters rely on this to skip their threshold check.
    /// </summary>
    private static bool IncrementField(ref int target, int increment = 1)
    {
        return SetField(ref target, target + increment);
    }

    private static bool IncrementField(ref float target, float increment = 1f)
    {
        return SetField(ref target, target + increment);
    }

    /// <summary>
    /// Each successful write asks AchievementManager to store, so several increments in one frame
    /// each make a request.
    /// </summary>
    private static bool SetField(ref int target, int value = 1)
    {
        if (GameManager.InCutscene())
        {
            return false;
        }
        target = value;
        ComponentSingleton<AchievementManager>.Instance.RequestStoring();
        return true;
    }

    private static bool SetField(ref float target, float value = 1f)
    {
        if (GameManager.InCutscene())
        {
            return false;
        }
        target = value;
        ComponentSingleton<AchievementManager>.Instance.RequestStoring();
        return true;
    }

    private static void UnlockAchievement(AchievementType type)
    {
        ComponentSingleton<AchievementManager>.Instance.UnlockAchievement(type);
    }

    private static bool IsAchievementLocked(AchievementType type)
    {
        return ComponentSingleton<AchievementManager>.Instance.IsAchievementLocked(type);
    }
}
