/*
 * Raises OnScream each time the effect applies and tells every detected character that a scream
 * started here. OnHumanScreamed is raised only for characters whose state became Screamed right
 * after that call.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ScreamEffect : TriggerEffect
{
    [SerializeField]
    private Events events;

    [Serializable]
    private class Events
    {
        public UnityEvent OnScream;
        public UnityEvent OnHumanScreamed;
    }

    public override void OnApplyEffect()
    {
        events.OnScream.Invoke();
    }

    public override void OnApplyOnGameObject(GameObject target)
    {
        if (target.GetComponent(out Character character))
        {
            character.OnScreamStart(this.transform.position);

            // If this effect screamed a human
            if (character.Behaviour.State == BehaviourState.Screamed)
                events.OnHumanScreamed.Invoke();
        }
    }
}
