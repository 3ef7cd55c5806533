/*
 * Applies zombie settings on top of the base character setup: the damaged timer, three movement
 * speeds, and the attack mode and default range.
 */
using UnityEngine;

[System.Serializable]
public class ZombieAsset : CharacterAsset
{
    [Group("Behaviour")]
    public Timer DamagedTimer;

    [Group("Movements"), Range(0, 20)]
    public float SprintSpeed = 3;


    [Group("Animations")]
    public CharacterAnimationAsset CrawlerAnimations;

    [Group("Animations")]
    public CharacterAnimationAsset OverlordAnimations;

    [Group("Animations")]
    public CharacterAnimationAsset TankAnimations;


    protected override void SetBehaviour(Character character)
    {
        base.SetBehaviour(character);
        (character.Behaviour as ZombieBehaviour).DamagedTimer = DamagedTimer;
    }

    protected override void SetMovements(Character character)
    {
        base.SetMovements(character);
        // WalkSpeed and RunSpeed come from the base asset; the sprint speed is added as a third.
        character.Components.Mover.InitSpeeds(WalkSpeed, RunSpeed, SprintSpeed);
    }

    protected override void SetAttack(Character character)
    {
        base.SetAttack(character);
        var attacker = character.Components.Attacker;
        // Zombies always attack with direct aim.
        attacker.DirectAim = true;
        (character.Behaviour as ZombieBehaviour).DefaultAttackRange = attacker.AttackRange;
    }
}
