using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Animator controller for props and breakables.
/// </summary>
public abstract class PropAnimationController<TBehaviour> : BehaviourAnimationController<TBehaviour> where TBehaviour : PropBehaviour
{ }
