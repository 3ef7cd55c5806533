/*
 * Base for the project's MonoBehaviours: Awake settles the execution mode from a subclass override
 * or an Execution component on the same object, runs OnCreate and OnAwake, and enables or disables
 * itself to match. Pooling support lets InitializeOnSpawn run setup once per spawn and lets Reset
 * restore saved state through GamePoolManager.
 */
using System;
using UnityEngine;

public abstract class BaseComponent : MonoBehaviour
{
    protected static bool ApplicationClosing;

    protected bool CanExecute
    {
        get;
        private set;
    }

    [HideInInspector]
    public Execution.Mode ExecutionMode = Execution.Mode.Play | Execution.Mode.Preview | Execution.Mode.Edition;

    public Visibility EditorVisibility;

    [SerializeField, HideInInspector]
    protected bool ShowDebug;

    [ReadOnly(true), HideInInspector]
    public bool OverrideExecution;

    [ReadOnly(false), HideInInspector]
    public int PoolIndex;

    [SerializeField, HideInInspector]
    private bool canReceiveSignalsInactive;
    public bool CanReceiveSignalsInactive
    {
        get { return canReceiveSignalsInactive; }
    }

    private void Awake()
    {
        // ExecutionMode is itself the out target; a subclass returning true sets it and keeps it
        // from being replaced below.
        if (OverrideExecutionMode(out ExecutionMode))
        {
            OverrideExecution = true;
        }

        var executionModeState = this.GetExecutionMode();
        // Without an override, the Execution component's CurrentMode wins, and with no such
        // component all three modes are allowed.
        if (!OverrideExecution)
        {
            ExecutionMode = executionModeState != null ? executionModeState.CurrentMode : Execution.Mode.Play | Execution.Mode.Preview | Execution.Mode.Edition;
        }

        InitializeFields();

        // OnCreate runs whether or not the component may execute; OnAwake runs only when it may.
        OnCreate();

        CanExecute = CheckExecutionMode();

        if (CanExecute)
        {
            if (enabled)
            {
                SetActive(executionModeState, true);
            }

            OnAwake();
        }
        else
        {
            SetActive(executionModeState, false);
        }
    }

    public void InitializeFields()
    {
        Utils.InitializeFields<IInitializable>(this, obj => obj.Initialize());
        Utils.InitializeEnumerable<IInitializable>(this, obj => obj.Initialize());
    }

    private void SetActive(Execution execution, bool state)
    {
        // With an Execution component set to DisableObject the whole GameObject is toggled;
        // otherwise, including when there is no Execution component, only this component's enabled
        // flag changes.
        if (execution != null && execution.DisableObject)
        {
            gameObject.SetActive(state);
        }
        else
        {
            enabled = state;
        }
    }

    private bool CheckExecutionMode()
    {
        return ExecutionMode.HasAny(Execution.SceneMode);
    }

    protected virtual bool OverrideExecutionMode(out Execution.Mode mode)
    {
        mode = ExecutionMode;
        return false;
    }

    protected virtual void OnCreate() { }
    protected virtual void OnAwake() { }

    protected bool Spawned;
    /// <summary>
    /// The callback runs once, until ResetBaseComponent.Reset clears Spawned for pooled reuse.
    /// </summary>
    protected void InitializeOnSpawn(Action initCallback = null)
    {
        if (Spawned == false)
        {
            if (initCallback != null)
            {
                initCallback();
            }
            Spawned = true;
        }
    }

    public virtual IResetComponent<BaseComponent> Save()
    {
        return null;
    }

    protected IResetComponent<BaseComponent> SaveDefault()
    {
        var comp = new ResetBaseComponent();
        comp.Save(this);
        return comp;
    }

    public void Reset<TResetComponent, TBaseComponent>(TBaseComponent component)
        where TResetComponent : IResetComponent<TBaseComponent>
        where TBaseComponent : BaseComponent
    {
        // Reading Instance creates a GamePoolManager if none exists; a null reset component leaves
        // the component as it is.
        var resetComponent = ComponentSingleton<GamePoolManager>.Instance.GetResetComponent<TResetComponent, TBaseComponent>(this);
        if (resetComponent != null)
        {
            resetComponent.Reset(component);
        }
    }

    public class ResetBaseComponent : IResetComponent<BaseComponent>
    {
        private bool enabled;

        public void Save(BaseComponent component)
        {
            enabled = component.enabled;
        }

        public void Reset(BaseComponent component)
        {
            component.StopAllCoroutines();

            // Coroutines always stop, but enabled and Spawned are restored only when the component
            // may execute, so one switched off by its execution mode stays off.
            if (component.CanExecute)
            {
                component.enabled = enabled;
                component.Spawned = false;
            }
        }
    }

    /// <summary>
    /// Contravariant, so ResetBaseComponent, an IResetComponent&lt;BaseComponent&gt;, also fits
    /// where a reset component for a subclass is expected.
    /// </summary>
    public interface IResetComponent<in TBaseComponent> where TBaseComponent : BaseComponent
    {
        void Save(TBaseComponent component);
        void Reset(TBaseComponent component);
    }

    protected virtual void OnApplicationQuit()
    {
        ApplicationClosing = true;
    }
}
