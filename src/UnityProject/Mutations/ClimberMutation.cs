/*
 * Turns a character into a climber. StartMutation saves the attack, climb and size settings
 * through a private Reseter, then applies this asset's height, climbing, attack values, damaged
 * timer and speeds, restores health and adds the Sneaky tag. CancelMutation restores the
 * selection, speeds and saved settings. Each asset has one Reseter that keeps only the last Save,
 * so Save must come before Reset, and a second StartMutation without a cancel replaces the saved
 * values.
 */
using UnityEngine;

public class ClimberMutation : CharacterMutation
{
    /// <summary>
    /// Holds the values that StartMutation changes so that Reset can write them back. Reset also
    /// re-enables the head trigger and removes Sneaky, which StartMutation changes without saving.
    /// </summary>
    private class Reseter : IMutationReset
    {
        private DamageType dmgType;
        private float atkRange;
        private float dmgRange;
        private bool hitMultiple;
        private int maxTargets;

        private bool canClimb;
        private float defaultHeight;
        private Vector3 defaultTopTriggerPosition;

        public void Save(CharacterBehaviour behaviour)
        {
            this.dmgType = behaviour.Attacker.DamageType;
            this.atkRange = behaviour.Attacker.AttackRange;
            this.dmgRange = behaviour.Attacker.DamageRange;
            this.hitMultiple = behaviour.Attacker.HitMultipleTargets;
            this.maxTargets = behaviour.Attacker.MaxTargets;
            this.canClimb = behaviour.Climber.CanClimb;
            this.defaultHeight = behaviour.Mover.Capsule.size.y;
            this.defaultTopTriggerPosition = behaviour.Climber.TopTrigger.Detection.Origin.localPosition;
        }

        public void Reset(CharacterBehaviour behaviour)
        {
            behaviour.Attacker.DamageType = this.dmgType;
            behaviour.Attacker.AttackRange = this.atkRange;
            behaviour.Attacker.DamageRange = this.dmgRange;
            behaviour.Attacker.HitMultipleTargets = this.hitMultiple;
            behaviour.Attacker.MaxTargets = this.maxTargets;
            behaviour.Mover.Capsule.SetHeight(this.defaultHeight);
            behaviour.Climber.CanClimb = this.canClimb;
            behaviour.Climber.TopTrigger.Detection.Origin.localPosition = this.defaultTopTriggerPosition;
            behaviour.Climber.HeadTrigger.SetActive();
            behaviour.RemoveTags(Tag.Sneaky);
        }
    }

    [GroupAttribute("Size")]
    public float Height = 1;
    [GroupAttribute("Size")]
    public float JumpHeight = 1;

    [GroupAttribute("Behaviour")]
    public Timer DamagedTimer;

    [GroupAttribute("Attack")]
    public DamageType DamageType;
    [GroupAttribute("Attack")]
    public float AttackRange = 1;
    [GroupAttribute("Attack")]
    public float DamageRange = 6;
    [GroupAttribute("Attack")]
    [Range(2, 10)]
    public int MaxTargets = 2;
    [GroupAttribute("Attack")]
    public bool HitMultipleTargets;

    [GroupAttribute("Combo Screamer")]
    public ScreamAsset Scream;

    [GroupAttribute("Combo Boomer")]
    public ExplosionAsset Explosion;

    private readonly Reseter reseter = new Reseter();

    public override void StartMutation(Character character)
    {
        base.StartMutation(character);

        // Saving happens before any change, so the Reseter holds the pre-mutation values.
        reseter.Save(character.Behaviour);

        character.Behaviour.Freeze(true);
        character.Behaviour.EnableSenses(false);

        ClimberBehaviour behaviour = character.Behaviour as ClimberBehaviour;
        behaviour.DamagedTimer = this.DamagedTimer;
        behaviour.Mover.Capsule.SetHeight(this.Height);
        behaviour.Mover.Stop(false);
        behaviour.Climber.CanClimb = true;
        behaviour.Climber.HeadTrigger.SetInactive();
        // The top trigger's detection origin is moved to local y 0.2; Reset later puts back the
        // saved local position.
        behaviour.Climber.TopTrigger.Detection.Origin.SetLocalY(0.2f);

        behaviour.Health.RestoreHp();

        behaviour.Attacker.DamageType = this.DamageType;
        behaviour.Attacker.AttackRange = this.AttackRange;
        behaviour.Attacker.DamageRange = this.DamageRange;
        behaviour.Attacker.HitMultipleTargets = HitMultipleTargets;
        behaviour.Attacker.MaxTargets = this.MaxTargets;

        character.AddTags(Tag.Sneaky);

        // Speeds are changed last. CancelMutation restores them before the Reseter runs.
        UpdateSpeeds(character, false);
    }

    public override void CancelMutation(Character character)
    {
        base.CancelMutation(character);

        UpdateSpeeds(character, true);

        reseter.Reset(character.Behaviour);
    }
}
