/*
 * Periodically spawns a random entry from SpawnableObjects at this object's position, up to Count
 * objects, or without limit when Infinite is set. Start snapshots Count and the spawn settings,
 * then Restart arms a start-delay timer. Update waits for that timer, then paces spawns with a
 * looping interval timer and hands each new ISpawnable the shared parameters. Signal receivers
 * switch activation and fire events only on a real change, while Break locks the point inactive. A
 * scene-load hook stops further spawning, and OverrideMemberUi hides optional fields in the level
 * editor according to per-prefab flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using SOLVAZO.LevelEditor;

[SelectionBase]
[SerializeInEditor("Spawn", true, false, false)]
public class SpawnPoint : PropBehaviour, IActivable, IEditorOverride
{
    /// <summary>
    /// Per-prefab switches that decide which optional spawn settings OverrideMemberUi shows in the
    /// level editor.
    /// </summary>
    [System.Serializable]
    private class EditorOptions
    {
        public bool ShowDirection;
        public bool ShowSpeed;
        public bool ShowDuration;
        public bool ShowMoveOnStart;
        public bool ShowDamages;
    }

    [System.Serializable]
    protected class Events
    {
        public BoolEvent OnStart;
        public UnityEvent OnSpawn;
        public UnityEvent OnActivation;
        public UnityEvent OnDeactivation;
    }

    [SerializeField]
    protected Events events;

    [SerializeField]
    private EditorOptions levelEditorOptions;

    public List<CustomAssetObject> SpawnableObjects = null;

    [SerializeInEditor]
    public float Interval = 2;

    [SerializeInEditor]
    public bool Active = true;

    [SerializeInEditor]
    public bool MoveOnStart = true;

    [SerializeInEditor]
    public float StartDelay = 0;

    [SerializeInEditor]
    [Min(0)]
    public int Count = 10;

    /// <summary>
    /// Remaining spawns. Restart resets it to Count, and each spawn decrements it unless Infinite
    /// is set.
    /// </summary>
    [HideInInspector]
    public int CurrentCount = 0;

    [SerializeInEditor]
    public bool Infinite = false;

    [Direction(DirectionAxis.Z)]
    [SerializeInEditor]
    [LevelEditorDirection]
    public Vector3 Orientation = Vector3.forward;

    [SerializeInEditor]
    public Vector2 Direction = Vector3.right;

    [SerializeInEditor]
    public float Speed = 0;

    [SerializeInEditor]
    public float Duration = 0;

    [SerializeInEditor]
    public bool ApplyDamages = true;

    private Timer spawnTimer;
    private Timer startTimer;
    /// <summary>
    /// Copy of Count taken in Start. Restart restores both Count and CurrentCount from it, so any
    /// change to Count after Start is lost on the next Restart.
    /// </summary>
    private int defaultCount = 0;
    /// <summary>
    /// Seed passed to MathHelper.RandomRange. It is incremented after every pick, so consecutive
    /// spawns use different seeds.
    /// </summary>
    private int randomSeed = 0;
    /// <summary>
    /// Set by Break. Once it is true, the SetActive family ignores every call.
    /// </summary>
    private bool broken = false;

    /// <summary>
    /// Filled in Start from the spawn settings and passed to OnSpawn of each spawned object.
    /// </summary>
    protected readonly Parameters sendParams = new Parameters();

    /// <summary>
    /// En caso de que al levantar el nivel se lanze algún spawn, evitamos que se cree porque el
    /// Enemy Manager no está inicializado todavía
    /// </summary>
    private bool preventSpawn = false;

    protected virtual void Start()
    {
        randomSeed = 28;

        defaultCount = Count;
        // Arguments alternate key and value, giving six named entries.
        sendParams.Update("move_on_start", MoveOnStart, "orientation", Orientation, "direction", Direction, "speed", Speed, "duration", Duration, "apply_damages", ApplyDamages);

        // Restart(false) keeps the serialized Active value instead of forcing it on, and it arms
        // the start delay.
        Restart(false);

        // StopSpawn runs before any scene load. OnDestroy removes the handler again.
        SceneLoader.BeforeLoadScene += StopSpawn;

        // Invoked after Restart so listeners receive the Active value the point actually starts
        // with.
        events.OnStart.Invoke(Active);
    }

    public bool IsActive => Active;

    [SignalReceiver]
    public void Restart()
    {
        Restart(true);
    }

    /// <summary>
    /// Resets the counter and both timers, and sets Active only when forceActivation is true. The
    /// start timer runs for StartDelay and the spawn timer is stopped. Update therefore spawns once
    /// as soon as the start timer is no longer started, then once per Interval after that.
    /// </summary>
    public void Restart(bool forceActivation)
    {
        if (forceActivation)
        {
            Active = true;
        }

        Count = defaultCount;
        CurrentCount = Count;

        startTimer.Duration = StartDelay;

        spawnTimer.Loop = true;
        spawnTimer.Duration = Interval;

        startTimer.Start();
        spawnTimer.Stop();
    }

    /// <summary>
    /// Changes Active without firing events. The parameterless SetActive and SetInactive wrap it
    /// and fire events only when the state actually changes.
    /// </summary>
    public void SetActive(bool state)
    {
        if (!broken)
        {
            Active = state;
        }
    }

    [SignalReceiver]
    public void SetActive()
    {
        if (!broken && !Active)
        {
            SetActive(true);
            events.OnActivation.Invoke();
        }
    }

    [SignalReceiver]
    public void SetInactive()
    {
        if (!broken && Active)
        {
            SetActive(false);
            events.OnDeactivation.Invoke();
        }
    }

    [SignalReceiver]
    public void ToggleActivation()
    {
        if (broken)
        {
            return;
        }

        if (Active)
        {
            SetInactive();
        }
        else
        {
            SetActive();
        }
    }

    /// <summary>
    /// Disables the point and sets preventSpawn. Nothing in this class clears that flag, so Update
    /// does nothing for the rest of this object's life.
    /// </summary>
    private void StopSpawn()
    {
        SetActive(false);
        preventSpawn = true;
    }

    /// <summary>
    /// Sets Active false and broken together, so every later activation call is ignored.
    /// </summary>
    public void Break()
    {
        Active = false;
        broken = true;
    }

    /// <summary>
    /// Extra gate checked each frame before spawning. Derived classes can override it to hold
    /// spawns back.
    /// </summary>
    public virtual bool CanSpawn() => true;

    private void Update()
    {
        if (preventSpawn)
        {
            return;
        }

        // Called every frame, but its result is unused; the gate below reads only
        // startTimer.Started.
        startTimer.IsComplete();

        if (!Active || SpawnableObjects == null || SpawnableObjects.Count == 0 || startTimer.Started)return;

        // Finite points stop once CurrentCount reaches 0. Infinite points ignore the counter.
        if (!Infinite && CurrentCount <= 0)return;

        if (!CanSpawn())return;

        // On the first pass spawnTimer is stopped, so a spawn happens at once. After that each
        // spawn waits until the looping timer reports completion. Example: Interval 2 and Count 3
        // give three spawns about 2 s apart, with CurrentCount going 3, 2, 1, 0.
        if (spawnTimer.Started && !spawnTimer.IsComplete())return;

        spawnTimer.Start();

        var randomObj = MathHelper.RandomRange(0, SpawnableObjects.Count, randomSeed++);
        // The object is created even if it has no ISpawnable component. OnSpawn and the event fire
        // only for objects that have one, but the counter below still drops.
        var newObj = SpawnableObjects[randomObj].CreateGameObject(null, transform.position, true).GetComponent<ISpawnable>();
        if (newObj != null)
        {
            newObj.OnSpawn(sendParams);
            events.OnSpawn.Invoke();
        }

        if (!Infinite)CurrentCount--;
    }

    public void OnDestroy()
    {
        SceneLoader.BeforeLoadScene -= StopSpawn;
    }


    /// <summary>
    /// For the five optional members, draws the default UI only when the matching flag is set and
    /// returns true either way. Any other member returns false, which leaves its UI to the caller.
    /// </summary>
    public virtual bool OverrideMemberUi(SelectionMenu selectionMenu, EditorComponent component, System.Reflection.MemberInfo member)
    {
        switch (member.Name)
        {
            case nameof(MoveOnStart):
                {
                    if (levelEditorOptions.ShowMoveOnStart)
                    {
                        selectionMenu.SetDefaultUi(component, member);
                    }
                    return true;
                }
            case nameof(Direction):
                {
                    if (levelEditorOptions.ShowDirection)
                    {
                        selectionMenu.SetDefaultUi(component, member);
                    }
                    return true;
                }
            case nameof(Duration):
                {
                    if (levelEditorOptions.ShowDuration)
                    {
                        selectionMenu.SetDefaultUi(component, member);
                    }
                    return true;
                }
            case nameof(Speed):
                {
                    if (levelEditorOptions.ShowSpeed)
                    {
                        selectionMenu.SetDefaultUi(component, member);
                    }
                    return true;
                }
            case nameof(ApplyDamages):
                {
                    if (levelEditorOptions.ShowDamages)
                    {
                        selectionMenu.SetDefaultUi(component, member);
                    }
                    return true;
                }
            default:
                {
                    return false;
                }
        }
    }
}
