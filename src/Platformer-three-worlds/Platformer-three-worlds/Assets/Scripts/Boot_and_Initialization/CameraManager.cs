/*
 * Central camera hub: it holds the layered cameras, post effects and screen margins, and works out
 * the world-space rectangles the camera may show. On each level load it waits until the end of the
 * frame, reads the gameplay tile system, rebuilds the painted-tile and whole-grid bounds, sets
 * Initialized and raises OnInitialize. CameraScroll and CameraZoom then call GetBounds,
 * CalculateScreenWorldCoords and the IsBound checks against that state. Those checks are only
 * meaningful after Initialized is true and after CalculateScreenWorldCoords has refreshed the
 * screen rectangle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Rotorz.Tile;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraManager : ComponentSingleton<CameraManager>
{
    /// <summary>
    /// Raised with the level-load flag once bounds are ready; OnDestroy clears it, dropping every
    /// handler.
    /// </summary>
    public static Action<bool> OnInitialize;

    /// <summary>
    /// False while bounds are being rebuilt; true only after a tile system was found.
    /// </summary>
    public bool Initialized { get; private set; }

    public enum BoundsType
    {
        None, TileSystem, PaintedTiles, Custom
    }

    /// <summary>
    /// Margins count tile cells and are multiplied by the tile system's cell size wherever they are
    /// used.
    /// </summary>
    [SerializeField] private int topMargin;
    [SerializeField] private int bottomMargin;
    [SerializeField] private int leftMargin;
    [SerializeField] private int rightMargin;

    [SerializeField] private CameraZoom zoom;
    [SerializeField] private CameraScroll scroll;
    
    [SerializeField] private Camera mainCamera;
    [SerializeField] private Camera foregroundCamera;
    [SerializeField] private Camera exteriorCamera;
    [SerializeField] private Camera middlegroundCamera;
    [SerializeField] private Camera backgroundCamera;
    [SerializeField] private Camera skyCamera;
    [SerializeField] private Camera uiCamera;
    [SerializeField] private CameraLayerDictionary cameras;

    [SerializeField] private GlobalRimLight globalRimLight;
    
    [SerializeField] private Bloom bloom;
    [SerializeField] private NoiseAndScratches noise;
    [SerializeField] private Blur mainBlur;
    [SerializeField] private VhsEffect vhsEffect;

    /// <summary>
    /// World rectangle seen by Camera.main, with x,y at its bottom-left corner.
    /// </summary>
    private Rect screenSize;

    private Bounds customBounds;

    private Bounds tileSystemBounds;
    private Bounds paintedTilesBounds;

    private TileSystem tileSystem;

    public Rect ScreenSize { get { return screenSize; } }

    public int TopMargin { get { return topMargin; } }
    public int BottomMargin { get { return bottomMargin; } }
    public int LeftMargin { get { return leftMargin; } }
    public int RightMargin { get { return rightMargin; } }

    public Camera MainCamera { get { return mainCamera; } }
    public Camera ForegroundCamera { get { return foregroundCamera; } }
    public Camera ExteriorCamera { get { return exteriorCamera; } }
    public Camera MiddlegroundCamera { get { return middlegroundCamera; } }
    public Camera BackgroundCamera { get { return backgroundCamera; } }
    public Camera SkyCamera { get { return skyCamera; } }
    public Camera UiCamera { get { return uiCamera; } }
    public GlobalRimLight GlobalRimLight { get { return globalRimLight; } }

    public CameraZoom Zoom { get { return zoom; } }
    public CameraScroll Scroll { get { return scroll; } }
    public VhsEffect VhsEffect { get { return vhsEffect; } }

    protected override void OnCreate()
    {
        GameSettings.LoadIfNeeded();
        UpdateEffectsSettings();
        // Only the main and UI cameras keep an event mask; every other enabled camera gets 0, so
        // no layers raise mouse events through it.
        foreach (Camera cam in Camera.allCameras)
            if (cam != MainCamera && cam != UiCamera) cam.eventMask = 0;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public Camera GetCamera(Layer layer)
    {
        // Layers without an entry fall back to the main camera.
        if (cameras.ContainsKey(layer)) return cameras[layer];
        return MainCamera;
    }

    public void UpdateEffectsSettings()
    {
        bloom.enabled = GameSettings.Current.Bloom;
        noise.enabled = GameSettings.Current.FilmGrain;
    }

    public void Blur(bool state)
    {
        // Film grain stays off while blurred and follows the saved setting again once blur is off.
        mainBlur.enabled = state;
        noise.enabled = !state && GameSettings.Current.FilmGrain;
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        screenSize = new Rect();
        LevelLoaderManager.OnLevelLoaded += UpdateBounds;
    }

    public void OnDestroy()
    {
        OnInitialize = null;
        LevelLoaderManager.OnLevelLoaded -= UpdateBounds;
    }

    private void UpdateBounds(bool newLevel)
    {
        // Cleared first so bound clamping in CameraScroll and CameraZoom pauses until the
        // coroutine finishes.
        Initialized = false;
        StartCoroutine(UpdateBoundsEndOfFrame(newLevel));
    }

    private IEnumerator UpdateBoundsEndOfFrame(bool newLevel)
    {
        yield return Wait.ForEndOfFrame;
        
        tileSystem = TilesDetection.GameplayTileSystem;

        // Without a gameplay tile system, Initialized stays false and OnInitialize is not raised.
        if (tileSystem != null)
        {
            UpdatePaintedTilesBounds();

            Vector3 center = tileSystem.gameObject.transform.position;
            // The tile system's position is its top-left corner, with columns extending right and
            // rows down. Example: position (0,0), 10 columns, 5 rows and 1x1 cells give min (0,-5)
            // and max (10,0).
            tileSystemBounds = new Bounds()
            {
                min =
                    new Vector3(center.x, center.y - tileSystem.RowCount * tileSystem.CellSize.y,
                        0),
                max =
                    new Vector3(center.x + tileSystem.ColumnCount * tileSystem.CellSize.x, center.y,
                        0),
            };
            
            Initialized = true;
            OnInitialize?.Invoke(newLevel);
        }
    }

    /// <summary>
    /// None and any unknown value give an empty Bounds at the origin; forceUpdate only matters for
    /// PaintedTiles.
    /// </summary>
    public Bounds GetBounds(BoundsType boundsType, bool forceUpdate = false)
    {
        switch (boundsType)
        {
            case BoundsType.None:
                return new Bounds();
            case BoundsType.PaintedTiles:
                if (forceUpdate) UpdatePaintedTilesBounds();
                return paintedTilesBounds;
            case BoundsType.TileSystem:
                return tileSystemBounds;
            case BoundsType.Custom:
                return customBounds;
            default:
                return new Bounds();
        }
    }

    private void UpdatePaintedTilesBounds()
    {
        // Get tile bounds.
        TileIndex min;
        TileIndex max;
        TileSystemUtility.FindTileBounds(tileSystem, out min, out max);

        // Higher rows lie lower, so the bottom comes from the max tile and the top from the min
        // tile, with one cell added right and down. Example: min tile at (2,-1), max at (6,-4),
        // 1x1 cells give min (2,-5), max (7,-1).
        Vector3 minWorld = tileSystem.WorldPositionFromTileIndex(min);
        Vector3 maxWorld = tileSystem.WorldPositionFromTileIndex(max);

        // Translate into world coords.
        paintedTilesBounds = new Bounds()
        {
            min = new Vector3(minWorld.x, maxWorld.y - tileSystem.CellSize.y, 0),
            max = new Vector3(maxWorld.x + tileSystem.CellSize.x, minWorld.y, 0),
        };
    }

    public void SetCustomBounds(Bounds bounds)
    {
        customBounds = bounds;
    }

    /// <summary>
    /// Each IsBound check is true when screenSize reaches the matching edge pulled inward by its
    /// margin cells. Example: bounds min x 0, left margin 2, cell width 1: true once the screen's
    /// left x is 2 or less.
    /// </summary>
    public bool IsBoundLeft(Bounds bounds)
    {
        return screenSize.x <= bounds.min.x + (leftMargin) * tileSystem.CellSize.x;
    }
    public bool IsBoundRight(Bounds bounds)
    {
        return screenSize.x + screenSize.width >= bounds.max.x - (rightMargin) * tileSystem.CellSize.x;
    }
    public bool IsBoundTop(Bounds bounds)
    {
        return screenSize.y + screenSize.height >= bounds.max.y - (topMargin) * tileSystem.CellSize.y;
    }
    public bool IsBoundBottom(Bounds bounds)
    {
        return screenSize.y <= bounds.min.y + (bottomMargin) * tileSystem.CellSize.y;
    }
    /// <summary>
    /// Width is measured along the bottom viewport edge and height along the right edge; without a
    /// Camera.main the previous rectangle is kept.
    /// </summary>
    public void CalculateScreenWorldCoords()
    {
        Camera cam = Camera.main;

        if (cam != null)
        {
            // Calculate screen size based on aspect.
            Vector2 botLeft = cam.ViewportToWorldPoint(Vector3.zero);
            Vector2 botRight = cam.ViewportToWorldPoint(Vector3.right);
            Vector2 upRight = cam.ViewportToWorldPoint(Vector3.right + Vector3.up);

            float width = (botRight - botLeft).magnitude;
            float height = (upRight - botRight).magnitude;

            screenSize.Set(botLeft.x, botLeft.y, width, height);
        }
    }
}
