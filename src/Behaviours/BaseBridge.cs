/*
 * Abstract contract for a component that swaps in a behaviour and an animation controller and
 * forwards stop and spawn calls.
 */
using UnityEngine;

public abstract class BaseBridge : BaseComponent, IStoppable, ISpawnable
{
    public abstract void SetBehaviour(BaseBehaviour newBehaviour);

    public abstract void SetAnimationController(BaseAnimationController newAnimationController);

    public abstract void StopCurrentAction();

    public abstract void OnSpawn(Parameters param = null);
}
