/*
 * Makes each detected human that is not ignoring its senses flee from this effect's position,
 * unless it is already fleeing, attacking or screamed.
 */
using UnityEngine;

public class FleeEffect : TriggerEffect
{
    public override void OnApplyOnGameObject(GameObject target)
    {
        if (target.GetComponent(out Character character) &&
            character.Behaviour is HumanBehaviour human &&
            !human.SensesIgnored &&
            human.State != BehaviourState.Fleeing &&
            human.State != BehaviourState.Attacking &&
            human.State != BehaviourState.Screamed)
        {
            human.Flee(transform.position);
        }
    }
}
