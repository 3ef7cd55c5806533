/*
 * Moves a part along a DOTween path built from editor waypoints, running it only under the
 * anomaly's time condition. Start builds a looping, speed-based path in a paused state.
 * OnTimeChanged, subscribed to TimeManager, plays the path when time is stopped (MoveOnPause) or
 * faster than 1 (MoveOnFastFoward), and OnPause pauses it while the game is paused. Each time
 * change is also passed to the animation controller. The editor hooks open a PathEditor on the
 * waypoint list, and OnDestroy unsubscribes from both events.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[SerializeInEditor("Temporal Anomaly")]
public class TemporalAnomaly : BaseComponent, IEditorUpdate, IDeserializable
{
    public enum TimeMode
    {
        MoveOnPause = 0,
        MoveOnFastFoward = 1
    }

    private const PathMode PathMode = DG.Tweening.PathMode.Full3D;
    private const int Resolution = 8;


    [SerializeField]
    private TemporalAnimationController animation;
    [SerializeField]
    [SerializeInEditor]
    private float speed = 5f;
    [SerializeField]
    [SerializeInEditor]
    private PathType pathType = PathType.CatmullRom;
    [SerializeField]
    [SerializeInEditor]
    private LoopType loopType = LoopType.Yoyo;
    [SerializeField]
    [SerializeInEditor]
    private Ease easeType = Ease.Linear;
    [SerializeField]
    [SerializeInEditor]
    private List<Vector3> waypoints;
    [SerializeField]
    [SerializeInEditor]
    private TimeMode timeMode;
    [SerializeField]
    [SerializeInEditor]
    private bool closePath;
    [SerializeField]
    private Transform movingPart;
    [SerializeField]
    private PathEditor pathEditorPrefab;

    /// <summary>
    /// Reads and writes the static PathWaypoint setting, so changing it on one anomaly changes it
    /// everywhere.
    /// </summary>
    [LevelEditorSlider(0, 1)]
    [SerializeInEditor]
    private float SnapDragToGrid
    {
        get { return PathWaypoint.SnapDragToGrid; }
        set { PathWaypoint.SnapDragToGrid = value; }
    }

    private Tween path;
    private PathEditor pathEditor;
    private bool hasPath;

    public TimeMode CurrentTimeMode
    {
        get
        {
            return timeMode;
        }
    }

    public void OnDeserialized()
    {
        animation.Init();
    }

    public void OnGameObjectDeserialized() { }

    protected override void OnAwake()
    {
        GameManager.OnChangePause += OnPause;
    }

    void OnPause(bool pause)
    {
        if (!hasPath)
            return;

        // Unpausing does not resume the path directly. It reapplies the current time scale through
        // OnTimeChanged, so the path plays only if the time mode allows it.
        if (pause)
            path.Pause();
        else
            OnTimeChanged(0, Time.timeScale);
    }

    void Start()
    {
        // When CanExecute is false, no path is built and OnTimeChanged is not subscribed.
        if (!CanExecute)
            return;

        TimeManager.OnTimescaleChanged += OnTimeChanged;

        // A path needs at least two waypoints. With fewer, path stays null and hasPath causes
        // every path call to be skipped.
        hasPath = waypoints.Count > 1;
        if (hasPath)
        {
            // The path loops forever (-1) using loopType, updates independently of the time scale
            // (the true flag), and treats speed as units per second. It stays paused until
            // OnTimeChanged decides otherwise.
            path = movingPart.DOLocalPath(waypoints.ToArray(), speed, pathType, DG.Tweening.PathMode.Full3D, Resolution)
                .SetEase(easeType)
                .SetOptions(closePath)
                .SetLoops(-1, loopType).SetUpdate(UpdateType.Normal, true)
                .SetSpeedBased();

            path.Pause();
        }

        //Don't forget to release our waypoints!
        waypoints = null;
    }

    void OnTimeChanged(float previousTime, float currentTime)
    {
        // Time changes during game pause are ignored; OnPause reapplies the current time scale on
        // resume.
        if (GameManager.Instance.Paused)
            return;

        if (hasPath)
        {
            if (timeMode == TimeMode.MoveOnPause)
            {
                // Example: MoveOnPause plays only at time 0, while MoveOnFastFoward plays only
                // above 1, so a time of 1 or 0.5 keeps it paused.
                if (currentTime == 0)
                    path.Play();
                else
                    path.Pause();
            }
            else
            {
                if (currentTime <= 1)
                    path.Pause();
                else
                    path.Play();
            }
        }

        animation.OnTimeChanged(currentTime);
    }

    public void OnEditorOpen()
    {
        // Start runs here only when no path exists yet. Open receives the waypoint list by
        // reference.
        if (path == null)
            Start();

        pathEditor = Instantiate(pathEditorPrefab);
        pathEditor.Open(ref waypoints, transform);
    }

    public void OnEditorUpdate()
    {
        pathEditor.ClosePath = closePath;
        pathEditor.Draw();
    }

    public void OnEditorClose()
    {
        pathEditor.Close();
        ClosePathEditor();
    }

    void OnDestroy()
    {
        // When ApplicationClosing is set, the editor cleanup and event unsubscribing are skipped.
        if (ApplicationClosing)
            return;

        ClosePathEditor();
        TimeManager.OnTimescaleChanged -= OnTimeChanged;
        GameManager.OnChangePause -= OnPause;
    }

    void ClosePathEditor()
    {
        if (pathEditor != null)
            Destroy(pathEditor.gameObject);
    }
}
