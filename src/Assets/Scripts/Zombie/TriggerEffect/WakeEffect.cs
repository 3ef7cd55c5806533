/*
 * Wakes characters tagged StaticCharacter that the effect reaches, and can first turn them to face
 * the effect's position.
 */
using UnityEngine;

public class WakeEffect : TriggerEffect
{
    public bool TargetLookOnWake;
    public override void OnApplyOnGameObject(GameObject target)
    {
        Character character;
        if (target.GetComponent<Character>(out character) && character.HasAnyTags(Tag.StaticCharacter))
        {
            if (TargetLookOnWake)
                character.Components.Mover.LookToward(transform.position);

            character.OnWakeUp(null);
        }
    }
}
