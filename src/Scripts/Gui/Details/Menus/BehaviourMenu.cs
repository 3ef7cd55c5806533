/*
 * Generic menu tied to one target behaviour. Open activates it, points its overlay at the target
 * and, if AutoAnimateMenu is set, plays the Show animation. Close resets the animator, clears the
 * target and returns the object to the pool. StopTime and ResumeTime pause and resume through
 * TimeManager when active pause is on, with WasPaused remembering whether time was already
 * stopped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class BehaviourMenu<TBehaviour> : BaseMenu where TBehaviour : BaseBehaviour
{
    [SerializeField] [FormerlySerializedAs("animator")] protected Animator Animator;
    [SerializeField] TargetOverlay overlay;
    [SerializeField] protected Button[] Buttons;
    protected TBehaviour TargetBehaviour;
    public TargetOverlay Overlay => overlay;

    protected bool AutoAnimateMenu = true;
    
    /// <summary>
    /// Listeners are cleared each time the object is spawned, so reused buttons do not pile up
    /// handlers; subclasses add their own after calling the base method.
    /// </summary>
    private void OnSpawned()
    {
        InitButtons();
    }
    
    protected virtual void InitButtons()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].onClick.RemoveAllListeners();
        }
    }

    public virtual void Open(TBehaviour behaviour)
    {
        gameObject.SetActive(true);
        TargetBehaviour = behaviour;
        Overlay.Target = TargetBehaviour.transform;
        if(AutoAnimateMenu)
            StartCoroutine(AnimateMenu());
    }
    
    protected IEnumerator AnimateMenu()
    {
        // Waits until the end of the frame in which the menu was activated before playing Show.
        yield return Wait.ForEndOfFrame;

        if (Animator != null)
        {
            Animator.Play("Show");
        }
    }
    
    public virtual void Close()
    {
        // Does nothing when the menu is already inactive, so repeated Close calls are ignored.
        if(gameObject.activeInHierarchy)
        {
            if (Animator != null)
            {
                Animator.Play("Inactive");
            }

            TargetBehaviour = default;
            Overlay.Target = null;
            gameObject.SetActive(false);
            ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
        }
    }
    
    protected static void ResumeTime()
    {
        // Resumes only when StopTime was the one that stopped time: active pause is on, time scale
        // is zero, and time was not already stopped when StopTime ran.
        if (GameSettings.Current.ActivePause && Time.timeScale == 0 && !WasPaused)
            ComponentSingleton<TimeManager>.Instance.ResumeTime(true);
    }
    
    protected static void StopTime()
    {
        // Must run before the matching ResumeTime, because ResumeTime reads WasPaused.
        WasPaused = ComponentSingleton<TimeManager>.Instance.IsStopped();
        if(GameSettings.Current.ActivePause)
            ComponentSingleton<TimeManager>.Instance.StopTime(true, true);
    }
}
