/*
 * Adds an inspector-set TBehaviour reference for derived animation controllers.
 */
using UnityEngine;

public abstract class BehaviourAnimationController<TBehaviour> : BaseAnimationController where TBehaviour : BaseBehaviour
{
    [SerializeField]
    protected TBehaviour Behaviour;
}
