/*
 * Controls a mine prop whose active state mirrors its trigger and whose visible states play
 * through its MineAnimationController. Activate starts the activation animation, Explode spawns
 * the explosion asset at the mine, and DelayedExplode explodes after Delay seconds. The exploding
 * flag lets only one of Activate or DelayedExplode go through.
 */
using System.Collections;
using UnityEngine;

[SerializeInEditor("Mine")]
public class MineBehaviour : PropBehaviour, IActivable
{
    [SerializeField] private float Delay;
    [SerializeField] private ExplosionAsset explosion;
    [SerializeField] private Transform explosionPrefab;
    [SerializeField] private Trigger trigger;

    private MineAnimationController animation;
    private bool exploding;
    private WaitForSeconds waitForDelay;

    protected override void OnCreate()
    {
        base.OnCreate();

        if (AnimationController != null)
        {
            animation = AnimationController as MineAnimationController;
            // Links the controller back to this mine.
            animation.Trap = this;
        }

        // Built once from Delay, so later changes to Delay do not alter the wait.
        waitForDelay = new WaitForSeconds(Delay);
    }

    public bool IsActive
    {
        get { return trigger.IsActive; }
    }

    public void SetActive()
    {
        animation.PlayActive();
    }

    public void SetActive(bool state)
    {
        if (state)
        {
            SetActive();
        }
        else
        {
            SetInactive();
        }
    }

    public void SetInactive()
    {
        animation.PlayInactive();
    }

    public virtual void ToggleActivation()
    {
        SetActive(!IsActive);
    }

    [SignalReceiver]
    public void Activate()
    {
        if (IsActive)
        {
            exploding = true;
            trigger.enabled = false;
            // Activate only plays the animation and does not call Explode itself.
            animation.PlayActivation();
        }
    }

    [SignalReceiver]
    public void Explode()
    {
        trigger.enabled = false;
        explosion.CreateGameObject(position: transform.position);
        animation.PlayExplosion();
    }

    public void DelayedExplode()
    {
        if (!exploding)
        {
            exploding = true;
            StartCoroutine(ExplodeAfterDelay());
        }
    }

    private IEnumerator ExplodeAfterDelay()
    {
        yield return waitForDelay;
        Explode();
    }

    public void Destroy()
    {
        // Stopping coroutines first keeps a pending delayed explosion from running.
        StopAllCoroutines();
        Destroy(gameObject);
    }
}
