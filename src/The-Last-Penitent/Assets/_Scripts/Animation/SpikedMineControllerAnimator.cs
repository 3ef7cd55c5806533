/*
 * Mine trap animation: the end of the activate clip makes the mine explode, and the end of
 * "mine_explosion" destroys it. Start waits a random 0 to 0.5 s before the active state, so mines
 * that start together animate out of step.
 */
using System;
using System.Collections;

public class MineAnimationController : TrapAnimationController
{
    MineBehaviour behaviour;

    public override void Initialize()
    {
        base.Initialize();
        if (CanExecute)
        {
            behaviour = Trap as MineBehaviour;
            EventHandler.RegisterEndEvent(ActivateClip.Single, () => behaviour.Explode(),false);
            EventHandler.RegisterEndEvent("mine_explosion", () => behaviour.Destroy(), false);
        }
    }

    IEnumerator Start()
    {
        yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(0f, .5f));
        PlayActiveState();
    }

    public void PlayExplosion()
    {
        ForcePlay("mine_explosion");
    }
}
