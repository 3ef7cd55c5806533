/*
 * Per-level settings singleton exposed to the editor: win and lose conditions, spawn caps,
 * gravity, audio tracks, lighting and camera limits. Start calls Initialize, which hooks the
 * challenge to the loading screen's fade and applies gravity, zoom, scrolling, the saved camera
 * position and the bounds; OnDestroy unhooks the challenge and destroys it. OnDeserialized sets
 * zoom limits by scene mode. The bounds methods keep cameraBounds, the resize handles and the
 * camera manager's custom bounds in agreement.
 */
using System;
using UnityEngine;

[SerializeInEditor]
public class LevelSettings : ComponentSingleton<LevelSettings>, IDeserializable
{
    public enum GravityStyle
    {
        Earth,
        Moon
    }

    public enum EscapeType
    {
        Basic,
        Climber,
        Tank,
        Any
    }

    public enum LoseOption
    {
        ShowGameOver,
        RestartCurrentLevel,
        LoadNextLevel,
        LoadAlternateLevel
    }

    [SerializeInEditor]
    public LevelType LevelType;
    [SerializeInEditor]
    public bool HideObjective;
    [SerializeInEditor]
    public MusicPlayer.IngameTrack MusicTrack { get; set; }
    [SerializeInEditor]
    public AmbiantSoundPlayer.IngameTrack AmbiantTrack { get; set; }
    [SerializeInEditor]
    public bool AllowRiseFromTheDead;
    [SerializeInEditor]
    public GravityStyle Gravity;
    [SerializeInEditor]
    public int MaxSpawnedZombies = 100;
    [SerializeInEditor]
    public int MaxSpawnedHumans = 100;
    private float skyColor = 0.2f;
    [SerializeInEditor]
    public float SkyColor
    {
        get
        {
            return skyColor;
        }
        set
        {
            skyColor = value;

            // Values at or below 0.06 are halved, so 0.06 gives a grey of 0.03 while 0.07 stays
            // 0.07. The setter needs a CameraManager instance.
            float color = (skyColor <= 0.06f) ? skyColor / 2.0f : skyColor;
            CameraManager.Instance.SkyCamera.backgroundColor = new Color(color, color, color, 1f);
        }
    }
    [SerializeInEditor]
    public bool CompleteLevelOnWin;
    [SerializeInEditor]
    public bool UseKillHumansConditions;
    [SerializeInEditor]
    public bool UseZombiesRemainingConditions = true;
    [SerializeInEditor]
    public bool UseKillTargetConditions;
    [SerializeInEditor]
    public bool UseZombiesEscapeConditions;
    [SerializeInEditor]
    public int KillHumansNeeded = 1;
    [SerializeInEditor]
    public EscapeType ZombiesEscapeType = EscapeType.Any;
    [SerializeInEditor]
    public int ZombiesEscapeNeeded = 1;
    [SerializeInEditor]
    public WinConditions WinConditions = WinConditions.BothCompleted;
    [SerializeInEditor]
    public bool RestartLevelOnLose;
    [SerializeInEditor]
    public bool LoadLevelOnLose;
    [SerializeInEditor]
    public bool LoadAlternateLevelOnLose;
    [SerializeInEditor]
    public bool LoadLevelOnWin;
    [SerializeInEditor]
    public bool LoadLevelOnComplete;
    /// <summary>
    /// -1 lies outside the enum and means no option has been chosen. Initialize replaces it based
    /// on the three lose flags above.
    /// </summary>
    [SerializeInEditor]
    public LoseOption OnLoseOption = (LoseOption)(-1);
    [SerializeInEditor]
    public float CompleteTiming = 1f;
    [SerializeInEditor]
    public float LoseTiming = 1f;
    [SerializeInEditor]
    public float LevelToLoadDelay;
    private float ambient = 0.2f;
    [SerializeInEditor]
    public float AmbientLight
    {
        get
        {
            return ambient;
        }
        set
        {
            ambient = value;
            // This is the same global _AmbientValue that the thunder effect writes back when it is
            // destroyed.
            Shader.SetGlobalFloat("_AmbientValue", ambient);
        }
    }
    [SerializeInEditor]
    public Challenge Challenge = new Challenge();
    [SerializeInEditor]
    public bool AllowZooming = true;
    [SerializeInEditor]
    public float StartZoom = 10f;
    [SerializeInEditor]
    public float MinZoom = 7f;
    [SerializeInEditor]
    public float MaxZoom = 20f;
    [SerializeInEditor]
    public bool AllowScrolling = true;
    public CameraZoom CameraZoom;
    public CameraScroll CameraScroll;
    public CameraIcon CameraIcon;
    public ResizeHandles ResizeHandles;
    public Transform CameraContainer;
    [SerializeInEditor]
    private Bounds cameraBounds;
    [SerializeInEditor]
    private Vector2 cameraPosition;

    protected override void OnAwake()
    {
        base.OnAwake();
        // Camera bounds are recomputed on every CameraManager initialization.
        CameraManager.OnInitialize += UpdateCameraBounds;
    }

    public void OnDestroy()
    {
        LoadingScreen.OnFadeOver -= Challenge.Initialize;
        Challenge.Destroy();
    }

    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        // The challenge initializes only when the loading fade ends; OnDestroy removes this same
        // handler.
        LoadingScreen.OnFadeOver += Challenge.Initialize;

        if (GameManager.Instance == null)
        {
            // Assigning through the setters also pushes the 0.2 fallback to the shader and the sky
            // camera.
            AmbientLight = 0.2f;
            SkyColor = 0.2f;
        }

        // Gravity is -9.81 on y for Earth and -3 for Moon, and the projectile equation receives
        // the same style.
        switch (Gravity)
        {
            case GravityStyle.Earth:
                Physics2D.gravity = new Vector2(0f, -9.81f);
                break;
            case GravityStyle.Moon:
                Physics2D.gravity = new Vector2(0f, -3f);
                break;
        }

        Projectile2DEquation.SetGravityModifier(Gravity);
        CameraZoom.AllowZooming = AllowZooming;
        CameraZoom.SetZoom(StartZoom, true);
        CameraScroll.AllowScrolling = AllowScrolling;

        // The saved position is applied first. Passing false keeps the saved bounds unless their
        // center is zero.
        SetCameraPosition(CameraContainer);
        UpdateCameraBounds(false);

        if ((int)OnLoseOption < 0)
        {
            // Flags are checked in order, so restart wins when several are set. With none set, the
            // game-over screen is used.
            if (RestartLevelOnLose)
            {
                OnLoseOption = LoseOption.RestartCurrentLevel;
            }
            else if (LoadLevelOnLose)
            {
                OnLoseOption = LoseOption.LoadNextLevel;
            }
            else if (LoadAlternateLevelOnLose)
            {
                OnLoseOption = LoseOption.LoadAlternateLevel;
            }
            else
            {
                OnLoseOption = LoseOption.ShowGameOver;
            }
        }
    }

    public void OnDeserialized()
    {
        if (Execution.SceneMode == Execution.Mode.Edition)
        {
            CameraManager.Instance.Zoom.Min = 0.5f;
            CameraManager.Instance.Zoom.Max = 200f;
        }
        else
        {
            // Edit mode allows zoom from 0.5 to 200. In play, the floor is at least 0.5 for
            // cutscenes and 7 otherwise, so a MinZoom of 5 in a normal level gives 7.
            CameraManager.Instance.Zoom.Min = Mathf.Max(MinZoom, LevelType == LevelType.Cutscene ? 0.5f : 7f);
            CameraManager.Instance.Zoom.Max = MaxZoom;
        }
    }

    public void OnGameObjectDeserialized()
    {
    }

    public ChallengeRule AddChallengeRule(Type ruleType)
    {
        ChallengeRule rule = CreateRule(ruleType);
        // Rules are keyed by rule type. A type not assignable to ChallengeRule gets a null value.
        Challenge.Rules.Add(ruleType, rule);
        return rule;
    }

    public void RemoveChallengeRule(Type ruleType)
    {
        Challenge.Rules.Remove(ruleType);
    }

    ChallengeRule CreateRule(Type type)
    {
        if (typeof(ChallengeRule).IsAssignableFrom(type))
        {
            return (ChallengeRule)Activator.CreateInstance(type);
        }

        return null;
    }

    public void UpdateCameraPosition(Vector2 position)
    {
        this.cameraPosition = position;
    }

    public Vector2 GetPosition()
    {
        return cameraPosition;
    }

    public void SetStartZoom(float zoom)
    {
        // Clamped to the current range, so 25 with a 7–20 range stores 20.
        StartZoom = Mathf.Clamp(zoom, MinZoom, MaxZoom);
    }

    public void UpdateCameraBounds(bool newLevel)
    {
        if (ResizeHandles == null || CameraManager.Instance == null)
        {
            return;
        }

        ResizeHandles.EnableGui = false;
        ResizeHandles.MaxBounds = CameraManager.Instance.GetBounds(CameraManager.BoundsType.TileSystem, false);

        // New levels, and bounds still centred on zero, take the full tile-system bounds.
        if (newLevel || cameraBounds.center == Vector3.zero)
        {
            cameraBounds = ResizeHandles.MaxBounds;
        }

        ResizeHandles.Bounds = cameraBounds;
        CameraManager.Instance.SetCustomBounds(cameraBounds);
    }

    public void ShowResizeHandles(bool show)
    {
        ResizeHandles.EnableGui = show;
    }

    public void UpdateBounds(Parameters param = null)
    {
        if (param != null && param.ContainsKey("bounds"))
        {
            // Only a "bounds" entry is read. The resize handles are not updated here.
            cameraBounds = param.GetValue<Bounds>("bounds");
            CameraManager.Instance.SetCustomBounds(cameraBounds);
        }
    }

    public void FitCameraBoundsToLevel()
    {
        // Fits to the painted tiles rather than the whole tile system, then updates the handles
        // and the camera together.
        cameraBounds = CameraManager.Instance.GetBounds(CameraManager.BoundsType.PaintedTiles, true);
        ResizeHandles.Bounds = cameraBounds;
        CameraManager.Instance.SetCustomBounds(cameraBounds);
    }

    public void SaveCameraPosition(Vector2 newPosition)
    {
        this.cameraPosition = newPosition;
    }

    public void SetCameraPosition(Transform camera)
    {
        // Only x and y come from the saved position; z keeps the container's depth.
        camera.position = new Vector3(cameraPosition.x, cameraPosition.y, CameraContainer.position.z);
    }
}
