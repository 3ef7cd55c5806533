/*
 * Per-character component that turns knockback, falling, landing and kill events into achievement
 * counts and unlocks, mostly by forwarding to AchievementStats. It keeps per-life flags for
 * whether a Boomer knocked the player back, whether it was jumping, and whether that knockback
 * came at lethal falling speed; HitGround and OnSpawned clear them. A fall timer started by
 * StartFall is checked each Update and on landing until LongFall is earned.
 */
using System;
using UnityEngine;

public class AchievementTracker : BaseComponent
{
    [SerializeField] private Character character = null;

    private bool savedFromFallDeath;
    private bool repulsed;
    private bool jumping;
    private Timer fallTimer = default(Timer);
    /// <summary>
    /// Static, so shared by every tracker: once any tracker sees CheckFallTimer return true, no
    /// tracker starts or checks a fall timer again, and nothing here sets it back.
    /// </summary>
    private static bool longFallLocked = true;

    public void Update()
    {
        // Proceeds only while a fall is being timed; a true result from CheckFallTimer means
        // LongFall was just earned or already unlocked, so timing ends for good.
        if (!longFallLocked || !fallTimer.Started || !AchievementStats.CheckFallTimer(fallTimer.Timespan))
        {
            return;
        }
        longFallLocked = false;
        fallTimer.Stop();
    }

    public void StartExplosion()
    {
        AchievementStats.ResetExplosionCount();
    }

    public void StartScream()
    {
        AchievementStats.ResetScreamedCount();
    }

    public void StartFall()
    {
        if (longFallLocked)
        {
            fallTimer.Start(float.MaxValue);
        }
    }

    public void StartJump()
    {
        jumping = true;
    }

    public void StartAttraction()
    {
        AchievementStats.ResetAttractedCount();
    }

    public void RepulseZombie(DamageType damageType)
    {
        // Only Boomer knockback on the player character counts.
        if (character.CharacterType != CharacterType.Player || damageType != DamageType.Boomer)
        {
            return;
        }
        repulsed = true;
        // Moving vertically at least as fast as the fall-death threshold when knocked back marks
        // the fall as saved, which HitGround needs for SoftLanding.
        if (Mathf.Abs(character.Components.Body.velocity.y) >= character.Components.FallDamage.DeathVelocityThreshold)
        {
            savedFromFallDeath = true;
        }
    }

    public void HitGround(float velocity)
    {
        // SoftLanding needs both an earlier lethal-speed Boomer knockback and a landing below the
        // death threshold.
        if (savedFromFallDeath && velocity < character.Components.FallDamage.DeathVelocityThreshold)
        {
            ComponentSingleton<AchievementManager>.Instance.UnlockAchievement(AchievementType.SoftLanding);
        }
        fallTimer.Stop();
        savedFromFallDeath = false;
        if (fallTimer.Started)
        {
            AchievementStats.CheckFallTimer(fallTimer.Timespan);
        }
        fallTimer.Stop();
        // Per-fall flags are cleared on every landing so the next fall starts fresh.
        repulsed = false;
        jumping = false;
    }

    /// <summary>
    /// The tracker belongs to the character that died, and only zombie damage types count. Cops
    /// count as cops and as humans, bites also count as eaten, and Boomer damage counts toward
    /// Kamikaze even for Inhuman characters.
    /// </summary>
    public void AddKilledHuman(Parameters damageParams)
    {
        var damageType = damageParams.GetValue<DamageType>("DamageType");
        if (character == null)
        {
            Debug.LogException(new Exception("AchievementTracker.AddKilledHuman: character is null on object "
                + gameObject.name + " parent: " + transform.parent.gameObject.name));
        }
        else if (IsZombieAttacking(damageType))
        {
            if (character.CharacterType != CharacterType.Inhuman)
            {
                if (character.CharacterType == CharacterType.Cop)
                {
                    AchievementStats.AddKilledCop();
                }
                AchievementStats.AddKilledHuman();
                if (damageType == DamageType.Bite)
                {
                    AchievementStats.AddEatenHuman();
                }
            }
            if (damageType == DamageType.Boomer)
            {
                AchievementStats.AddExplodedHuman();
            }
        }
    }

    /// <summary>
    /// Only the player's zombies count. Dying to a fall or spikes after a Boomer knockback gives
    /// RocketJump, otherwise after a jump gives BaseJump; being squashed while the mutation
    /// transformation is a TankMutation gives Pancake.
    /// </summary>
    public void AddKilledZombie(Parameters damageParams)
    {
        if (character.CharacterType != CharacterType.Player)
        {
            return;
        }
        var damageType = damageParams.GetValue<DamageType>("DamageType");
        AchievementStats.AddKilledZombies(damageType);
        if (damageType == DamageType.Fall || damageType == DamageType.Spikes)
        {
            if (repulsed)
            {
                ComponentSingleton<AchievementManager>.Instance.UnlockAchievement(AchievementType.RocketJump);
            }
            else if (jumping)
            {
                ComponentSingleton<AchievementManager>.Instance.UnlockAchievement(AchievementType.BaseJump);
            }
        }
        else if (damageType == DamageType.Squashed && character.Components.Mutation.Transformation is TankMutation)
        {
            ComponentSingleton<AchievementManager>.Instance.UnlockAchievement(AchievementType.Pancake);
        }
    }

    public void AddCollectedBarrel()
    {
        AchievementStats.AddCollectedBarrel();
    }

    public void AddDestroyedWall()
    {
        AchievementStats.AddDestroyedWall();
    }

    public void AddDestroyedDoor()
    {
        AchievementStats.AddDestroyedDoor();
    }

    public void AddScreamedHuman()
    {
        AchievementStats.AddScreamedHuman();
    }

    public void AddAttractedZombie()
    {
        AchievementStats.AddAttractedZombie();
    }

    private bool IsZombieAttacking(DamageType dmgType)
    {
        return dmgType == DamageType.Bite
               || dmgType == DamageType.Boomer
               || dmgType == DamageType.Crawler
               || dmgType == DamageType.Contamination
               || dmgType == DamageType.Tank
               || dmgType == DamageType.TankDash
               || dmgType == DamageType.Spit;
    }

    /// <summary>
    /// Clears per-life flags and the fall timer so state from a previous spawn does not carry over.
    /// </summary>
    private void OnSpawned()
    {
        savedFromFallDeath = false;
        repulsed = false;
        jumping = false;
        fallTimer.Stop();
    }
}
