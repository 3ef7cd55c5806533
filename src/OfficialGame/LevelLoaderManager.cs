/*
 * Builds and edits a tile-based level in a Unity scene. On awake it spawns fresh decor and tile
 * system containers from prefabs and indexes every LevelElement into brush and decor lookups keyed
 * by asset id. LoadLevel reads a level through the shared static LevelPreloader, then applies
 * saved game objects, tile systems and decors in that order before initializing components and
 * raising OnLevelLoaded. The painting methods draw single tiles, strokes, flood fills, lines and
 * rectangles on a RotorzTileSystem. When an element has a linked element, they first repeat the
 * operation on that element's layer, and they set up painted tile objects through
 * SetBrushObjectData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using RotorzTileSystem = Rotorz.Tile.TileSystem;
using TileIndex = Rotorz.Tile.TileIndex;
using Random = System.Random;
using Rotorz.Tile;
using PaintShape = SOLVAZO.LevelEditor.Toolbox.PaintShape;
using System.Linq;

public abstract class LevelLoaderManager : BaseManager
{
    /// <summary>
    /// Sizing for a new empty level; CreateTileSystems gives every tile system these same
    /// dimensions.
    /// </summary>
    public class NewLevelParams
    {
        public string LevelName;
        public int RowCount;
        public int ColumnCount;
        public Vector3 TileSize;
        public int ChunkWidth;
        public int ChunkHeight;

        public NewLevelParams(string levelName, int rowCount, int columnCount, Vector3 tileSize)
        {
            LevelName = levelName;
            RowCount = rowCount;
            ColumnCount = columnCount;
            TileSize = tileSize;
            // Both chunk dimensions are derived from columnCount capped at 100: 250 columns gives
            // 100 by 100 chunks, 40 columns gives 40 by 40.
            ChunkWidth = Mathf.Min(columnCount, 100);
            ChunkHeight = Mathf.Min(columnCount, 100);
        }
    }

    /// <summary>
    /// Raised at the end of LoadLevel with false, after components are initialized and
    /// IsLevelLoaded is set.
    /// </summary>
    public static Action<bool> OnLevelLoaded;

    #region Serialize Fields

    [SerializeField]
    protected Transform Container;

    [SerializeField]
    protected Transform DecorSystemsPrefab;

    [SerializeField]
    protected Transform TileSystemsPrefab;

    [SerializeField]
    protected Transform GameObjectsContainer;

    [HideInInspector]
    public bool IsLevelLoaded;

    #endregion Serialize Fields

    #region Fields

    protected Transform DecorSystemsContainer;

    protected Transform TileSystemsContainer;

    /// <summary>
    /// Keyed by layer through DecorLayerComparer. CreateDecorSystems replaces this dictionary and
    /// destroys the previous container, so references taken earlier point into the old container.
    /// </summary>
    public Dictionary<DecorSystemLayer.LayerType, DecorSystem> DecorSystems;

    /// <summary>
    /// Keyed by layer through TileSystemLayerComparer, and replaced with a new container's systems
    /// on every CreateTileSystems call.
    /// </summary>
    public Dictionary<TileSystemLayer.LayerType, RotorzTileSystem> TileSystems;

    /// <summary>
    /// Maps a brush asset name to the AssetId of its element and is refilled by GetLevelElements.
    /// It is static, so every loader instance shares it, and two registered elements whose brushes
    /// share a name leave the later AssetId.
    /// </summary>
    public static readonly Dictionary<string, string> BrushNameGuids = new Dictionary<string, string>();

    /// <summary>
    /// Lets LoadTileSystems send an element's tiles to a specific tile system instead of the one of
    /// the saved entry. Because it is static it outlives this object, so OnAwake clears it.
    /// </summary>
    public static readonly Dictionary<LevelElement, RotorzTileSystem> ElementsSystemCache =
        new Dictionary<LevelElement, RotorzTileSystem>();

    #endregion Fields

    #region Properties

    /// <summary>
    /// Every non-null element from LevelElementIndex, including brush elements that were kept out
    /// of Brushes.
    /// </summary>
    public List<LevelElement> LevelElements { get; private set; }

    /// <summary>
    /// The first Brush-type element per AssetId whose Brush is set; LoadTileSystems resolves saved
    /// tiles here by their Guid.
    /// </summary>
    public Dictionary<string, LevelElement> Brushes { get; private set; }

    public Dictionary<string, LevelElement> Decors { get; private set; }

    #endregion Properties


    #region MonoBehaviour

    protected override void OnAwake()
    {
        base.OnAwake();

        // Time.timeScale is global in Unity and is not reset by loading a scene, so it is restored
        // to normal speed here.
        Time.timeScale = 1;
        ElementsSystemCache.Clear();
        // Both containers are spawned here without level sizing; LoadLevel recreates and sizes
        // them from the saved data.
        CreateDecorSystems();
        CreateTileSystems();
        MouseHelper.PreventSceneClick(false);
        GetLevelElements();
    }

    #endregion MonoBehaviour

    #region Loading

    #region LevelElements

    /// <summary>
    /// Rebuilds LevelElements, Brushes, Decors and BrushNameGuids from LevelElementIndex. A null
    /// entry is logged and skipped. For a duplicate AssetId the first element stays registered and
    /// the later one is only logged. Brush elements without a Brush are logged and left out of
    /// Brushes but still go into LevelElements.
    /// </summary>
    protected void GetLevelElements()
    {
        BrushNameGuids.Clear();
        LevelElements = new List<LevelElement>();
        Brushes = new Dictionary<string, LevelElement>();
        Decors = new Dictionary<string, LevelElement>();

        foreach (KeyValuePair<string, AssetElement> pair in LevelElementIndex.Index.Elements)
        {
            // The explicit cast turns a null entry into null, which the check below catches; a
            // value of another AssetElement type would make the cast throw instead.
            var element = (LevelElement)pair.Value;
            if (element != null)
            {
                LevelElements.Add(element);
                if (element.ElementType == LevelElement.Type.Brush)
                {
                    if (element.Brush != null)
                    {
                        if (Brushes.ContainsKey(element.AssetId))
                        {
                            Debug.LogErrorFormat("LevelLoderManager: Element Brush id is duplicated: {0}, {1}, duplicate {2}", element.Title, element.AssetId, Brushes[element.AssetId].Title);
                        }
                        else
                        {
                            Brushes.Add(element.AssetId, element);
                            // Recorded only for the element that won the AssetId slot, so a
                            // rejected duplicate never appears here.
                            BrushNameGuids[element.Brush.name] = element.AssetId;
                        }
                    }
                    else
                    {
                        Debug.LogErrorFormat("LevelLoderManager: Element Brush is null or invalid: {0}, {1}", element.Title, element.AssetId);
                    }
                }
                else if (element.ElementType == LevelElement.Type.Decor)
                {
                    if (Decors.ContainsKey(element.AssetId))
                    {
                        Debug.LogErrorFormat("LevelLoderManager: Element decor id is duplicated: {0}, {1}, duplicate {2}", element.Title, element.AssetId, Decors[element.AssetId].Title);
                    }
                    else
                    {
                        Decors.Add(element.AssetId, element);
                    }
                }
            }
            else
            {
                Debug.LogError("LevelLoaderManager: Cannot find brush with id: " + pair.Key);
            }
        }
    }

    #endregion LevelElements

    #region Level Loader
    public LevelMetadata LevelMetadata = new LevelMetadata();
    /// <summary>
    /// Static, so one preloader and the levels it holds are shared by every loader instance and
    /// remain after this object is destroyed.
    /// </summary>
    protected static LevelPreloader LevelPreloader = new LevelPreloader();

    /// <summary>
    /// A null level or an id unknown to LevelManager logs an error and returns without touching the
    /// scene. Otherwise state is reset before anything is read, and game objects, tile systems and
    /// decors are restored in that order. InitializeComponents runs only after all three, so it
    /// works on the fully restored level.
    /// </summary>
    protected virtual void LoadLevel(Level levelToLoad)
    {
        if (levelToLoad == null)
        {
            Debug.LogError("Level to load is null, level mode " + LevelManager.Mode + ", scene mode " + Execution.SceneMode);
            return;
        }

        if (!LevelManager.LevelExists(levelToLoad.Id))
        {
            Debug.LogError("Level " + LevelManager.CurrentLevelsPath + "/" + levelToLoad + ".lvl not found");
            return;
        }

        ResetLevelStates();
        // Custom levels in the editor are read with useBinary false; every other mode passes true.
        var useBinary = LevelManager.Mode != LevelManager.SourceMode.EditorCustomLevels;
        // Synchronous: both level files are deserialized before this returns, replacing whatever
        // the shared preloader held as its current level.
        LevelPreloader.PreloadCurrentLevel(levelToLoad, useBinary);
        SerializableLevel levelsFile = LevelPreloader.CurrentLevel.LevelFile;
        LoadGameObjects(levelsFile.GameObjects);
        LoadTileSystems(levelsFile.TileSystems);
        LoadDecors(levelsFile.DecorSystems);
        SerializableComponent.InitializeComponents();
        IsLevelLoaded = true;
        OnLevelLoaded?.Invoke(false);
    }



    /// <summary>
    /// Matches each saved object to an existing child of GameObjectsContainer by exact name and
    /// copies the saved values onto it. A matched child is removed from the list, so a later saved
    /// entry cannot match it again. Saved entries without a matching child, and children without a
    /// saved entry, are left as they are.
    /// </summary>
    protected void LoadGameObjects(IEnumerable<SerializableGameObject> serializableGameObjects)
    {
        List<GameObject> gameObjects = GameObjectsContainer.gameObject.GetChildren();

        foreach (SerializableGameObject go in serializableGameObjects)
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                GameObject gameObject = gameObjects[i];
                if (go.Name == gameObject.name)
                {
                    go.SetGameObjectValues(gameObjects[i]);
                    gameObjects.RemoveAt(i);
                }
            }
        }
    }

    #region Load Decor

    /// <summary>
    /// Recreates the decor systems, then gives each one the first saved entry it answers to through
    /// RenamedObject.WasNamed, so a layer renamed since the save still receives its data. A system
    /// with no saved entry stays empty, and saved entries that match no system are ignored.
    /// </summary>
    protected void LoadDecors(List<SerializableDecorSystem> sDecorSystems)
    {
        CreateDecorSystems();
        foreach (DecorSystem decorSystem in DecorSystems.Values)
        {
            var decorSystemRenamedObject = decorSystem.GetComponent<RenamedObject>();

            foreach (SerializableDecorSystem serializableDecorSystem in sDecorSystems)
            {
                if (decorSystemRenamedObject.WasNamed(serializableDecorSystem.Name))
                {
                    serializableDecorSystem.Name = decorSystemRenamedObject.CurrentName; // override name in case it has been renamed
                    serializableDecorSystem.SetDecorSystemData(decorSystem, this);
                    break;
                }
            }
        }
    }

    #endregion Load Decor

    #region Load Ground

    /// <summary>
    /// Restores tiles in three passes: size and initialize each system, apply each saved system's
    /// data inside a bulk edit, then place every saved tile through its brush element. The list
    /// must hold at least one entry, because every system is sized from the first entry's tile
    /// size, rows, columns and chunk dimensions.
    /// </summary>
    protected void LoadTileSystems(List<SerializableTileSystem> sTileSystems)
    {
        CreateTileSystems(); // make sure tile systems are removed (e.g. new scene, previous scene added tiles)

        Dictionary<TileSystemLayer.LayerType, RotorzTileSystem>.ValueCollection systems = TileSystems.Values;
        SerializableTileSystem firstSystem = sTileSystems[0];

        foreach (RotorzTileSystem ts in systems)
        {
            var tsRenamed = ts.GetComponent<RenamedObject>();
            // Create tile systems first

            ts.CreateSystem(firstSystem.TileSize.x,
                            firstSystem.TileSize.y,
                            firstSystem.TileSize.z,
                            firstSystem.Rows,
                            firstSystem.Columns,
                            firstSystem.ChunkWidth,
                            firstSystem.ChunkHeight);

            foreach (SerializableTileSystem serializableTileSystem in sTileSystems)
            {
                if (tsRenamed.WasNamed(serializableTileSystem.Name))
                {
                    serializableTileSystem.Name = tsRenamed.CurrentName; // override name in case it has been renamed

                    serializableTileSystem.InitTileSystem(ts);
                    break;
                }
            }
        }

        // BeginBulkEdit is opened on every system before any SetTileSystemData call and closed
        // after the last one; the per-tile pass further down runs after EndBulkEdit.
        foreach (RotorzTileSystem ts in systems)
        {
            ts.BeginBulkEdit();
        }
        
        foreach (SerializableTileSystem serializableTileSystem in sTileSystems)
        {
            serializableTileSystem.SetTileSystemData(this);
        }

        foreach (RotorzTileSystem ts in systems)
        {
            ts.EndBulkEdit();
        }

        foreach (SerializableTileSystem serializableTileSystem in sTileSystems)
        {
            foreach (SerializableTileData data in serializableTileSystem.Tiles)
            {
                // Tiles whose Guid is null or not a registered brush are skipped. ReplaceBy is
                // followed one step only, so a replacement that has its own ReplaceBy is used as
                // it is.
                if (data.Guid != null && Brushes.ContainsKey(data.Guid))
                {
                    LevelElement element = Brushes[data.Guid];
                    if (element.ReplaceBy != null)
                    {
                        element = element.ReplaceBy;
                    }

                    // An element found in ElementsSystemCache always goes to its cached system,
                    // even when the tile was saved under another system.
                    var assignedTileSystem = ElementsSystemCache.ContainsKey(element)
                        ? ElementsSystemCache[element]
                        : serializableTileSystem.TileSystem;
                    data.SetTileData(this, assignedTileSystem, element, data.Index);
                }
            }
        }
    }

    #endregion Load Ground

    #endregion Level Loader

    #endregion Loading

    #region Editing

    #region Tile System

    /// <summary>
    /// Creates all important tile systems that are used to draw the level
    /// </summary>
    protected void CreateDecorSystems()
    {
        // Each child DecorSystem needs a DecorSystemLayer component and a layer not already used
        // by another child; otherwise the loop below throws.
        DecorSystems = new Dictionary<DecorSystemLayer.LayerType, DecorSystem>(DecorLayerComparer.Instance);

        if (DecorSystemsContainer != null)
        {
            // Object.Destroy takes effect at the end of the frame, so the old container still
            // exists for now. The dictionary is filled only from the new instance below, which
            // keeps the old systems out of it.
            Object.Destroy(DecorSystemsContainer.gameObject);
        }

        DecorSystemsContainer = Object.Instantiate(DecorSystemsPrefab);
        DecorSystemsContainer.CleanName();
        DecorSystemsContainer.parent = Container;


        DecorSystem[] decorSystems = DecorSystemsContainer.GetComponentsInChildren<DecorSystem>();

        foreach (DecorSystem decor in decorSystems)
        {
            DecorSystemLayer decorLayer = decor.GetComponent<DecorSystemLayer>();
            DecorSystems.Add(decorLayer.DecorLayer, decor);
        }
    }

    /// <summary>
    /// With levelParams null the systems are left unsized, as in OnAwake and LoadTileSystems, which
    /// size them afterwards. When params are given, every system gets the same size and chunk
    /// layout.
    /// </summary>
    protected void CreateTileSystems(NewLevelParams levelParams = null)
    {
        TileSystems = new Dictionary<TileSystemLayer.LayerType, RotorzTileSystem>(TileSystemLayerComparer.Instance);

        if (TileSystemsContainer != null)
        {
            Object.Destroy(TileSystemsContainer.gameObject);
        }

        TileSystemsContainer = Object.Instantiate(TileSystemsPrefab);
        TileSystemsContainer.CleanName();
        TileSystemsContainer.parent = Container;

        RotorzTileSystem[] tileSystems = TileSystemsContainer.GetComponentsInChildren<RotorzTileSystem>();

        foreach (RotorzTileSystem ts in tileSystems)
        {
            TileSystemLayer tsGround = ts.GetComponent<TileSystemLayer>();
            TileSystems.Add(tsGround.Layer, ts);

            if (levelParams != null)
            {
                ts.CreateSystem(levelParams.TileSize.x,
                                levelParams.TileSize.y,
                                levelParams.TileSize.z,
                                levelParams.RowCount,
                                levelParams.ColumnCount,
                                levelParams.ChunkWidth,
                                levelParams.ChunkHeight);
            }
        }
    }

    #region Paint Brushes

    /// <summary>
    /// A linked element is painted first, at the same index on its own layer's system, and the
    /// chain continues if that element links again. No SetBrushObjectData call is made on the
    /// painted object here.
    /// </summary>
    public void PaintSingleTile(RotorzTileSystem system, LevelElement element, TileIndex index, int variation)
    {
        if (element.LinkElement)
        {
            PaintSingleTile(TileSystems[element.LinkedElement.Layer], element.LinkedElement.Element, index, variation);
        }
        PaintingUtility.Paint(system, index, new PaintingArgs
        {
            brush = element.Brush,
            fillRatePercentage = 100,
            variation = variation,
        });
    }

    /// <summary>
    /// Flood-fills from index across four-way neighbours that hold the same brush and
    /// PaintedRotation as the start tile, or across empty cells when the start is empty. With a
    /// brush the cells are painted with variation 0, and with a null brush they are erased. A
    /// fillSize of 0 means no limit. Otherwise the loop stops once count exceeds fillSize, so
    /// fillSize 3 stops after the fourth painted tile. Erasing never raises count.
    /// </summary>
    public void FillTile(RotorzTileSystem system, LevelElement element, TileIndex index, uint fillSize)
    {
        if (element.LinkElement)
        {
            FillTile(TileSystems[element.LinkedElement.Layer], element.LinkedElement.Element, index, fillSize);
        }

        var list = new List<TileIndex>();
        Brush prevBrush = null;
        int prevVariant = 0;
        // The start tile sets the match rule: its brush and PaintedRotation are what every filled
        // neighbour must share.
        TileData prevTile = system.GetTileOrNull(index);

        if (prevTile != null)
        {
            // A non-empty tile without a brush gives neighbours nothing to compare against, so the
            // fill is refused.
            if (prevTile.brush == null)
            {
                Debug.LogWarning("Cannot fill non-empty tile because it doesn't contain a valid brush.");
                return;
            }
            prevBrush = prevTile.brush;
            prevVariant = prevTile.PaintedRotation;
        }

        if (prevBrush == element.Brush && prevTile == null)
        {
            // We are trying to erase air, so return as there is nothing to do.
            return;
        }

        var queue = new Queue<TileIndex>();
        var visited = new HashSet<TileIndex>();
        queue.Enqueue(index);

        int count = 0;

        system.BeginBulkEdit();

        while (queue.Count > 0 && count <= fillSize)
        {
            index = queue.Dequeue();
            // A cell can be queued by several neighbours; the visited set makes sure it is handled
            // once.
            if (!visited.Add(index))
                continue;
            prevTile = system.GetTileOrNull(index);

            // Empty cells match only when the start was empty; filled cells must share both brush
            // and PaintedRotation with the start.
            if (prevTile == null)
            {
                if (prevBrush != null) // We are already erased in that case
                    continue;
            }
            else if (prevTile.brush != prevBrush || prevTile.PaintedRotation != prevVariant)
            {
                continue;
            }

            if (element.Brush != null)
            {
                PaintingUtility.Paint(system, index, new PaintingArgs
                {
                    brush = element.Brush,
                    fillRatePercentage = 100,
                    variation = 0,
                });
                list.Add(index);
                if (fillSize != 0)
                    count++;
            }
            else
            {
                system.EraseTile(index.row, index.column);
            }

            // Let's check and add cells of Left Right Up Down
            if (index.row > 0) queue.Enqueue(new TileIndex(index.row - 1, index.column));
            if (index.row + 1 < system.RowCount) queue.Enqueue(new TileIndex(index.row + 1, index.column));
            if (index.column > 0) queue.Enqueue(new TileIndex(index.row, index.column - 1));
            if (index.column + 1 < system.ColumnCount) queue.Enqueue(new TileIndex(index.row, index.column + 1));
        }

        // SetBrushObjectData runs only after EndBulkEdit, and only on painted cells whose tile
        // still exists; erased cells get no such step.
        system.EndBulkEdit();

        foreach (TileIndex idx in list)
        {
            TileData tile = system.GetTileOrNull(idx);

            if (tile != null)
            {
                var go = tile.GetGameObject();
                SetBrushObjectData(go, system, element, idx, tile, true);
            }
        }
    }

    /// <summary>
    /// Returns the indices covered by the shape, or null when the element has no brush or when
    /// index or a given previousIndex lies outside the system. After painting, each covered tile's
    /// object is set up through SetBrushObjectData, except while the system is in bulk edit mode,
    /// where only the indices are returned.
    /// </summary>
    public virtual IList<TileIndex> PaintTile(RotorzTileSystem system, LevelElement element, TileIndex index, PaintShape paintShape, uint paintSize, TileIndex? previousIndex = null, int variation = 0, bool refreshSurrounding = false)
    {
        if (element.LinkElement)
        {
            // The linked layer is painted first with the same arguments, and the indices it
            // returns are discarded.
            PaintTile(TileSystems[element.LinkedElement.Layer], element.LinkedElement.Element, index, paintShape, paintSize, previousIndex, variation, refreshSurrounding);
        }

        if (element.Brush != null && (index.row >= 0 && system.RowCount > index.row) && (index.column >= 0 && system.ColumnCount > index.column)
            && (previousIndex == null || (previousIndex.Value.row >= 0 && system.RowCount > previousIndex.Value.row && previousIndex.Value.column >= 0 && system.ColumnCount > previousIndex.Value.column)))
        {
            var paintAreaIndices = new List<TileIndex>();

            // Without a previous index, or with the same one, the shape is collected once at
            // index. Otherwise it is collected at every point of the line between index and
            // previousIndex.
            if (previousIndex == null || previousIndex == index)
            {
                switch (paintShape)
                {
                    case PaintShape.Square:
                        PaintingUtility.GetSquareIndices(paintAreaIndices, index, (int)paintSize);
                        break;

                    case PaintShape.Circle:
                        PaintingUtility.GetCircleIndices(paintAreaIndices, index, (int)paintSize);
                        break;
                }
            }
            else
            {
                TileIndex prevIndex = previousIndex.Value;

                var lineIndices = new List<TileIndex>();
                PaintingUtility.GetLineIndices(lineIndices, index, prevIndex);

                var areaIndices = new List<TileIndex>();
                foreach (TileIndex idx in lineIndices)
                {
                    switch (paintShape)
                    {
                        case PaintShape.Square:
                            PaintingUtility.GetSquareIndices(areaIndices, idx, (int)paintSize);
                            break;

                        case PaintShape.Circle:
                            PaintingUtility.GetCircleIndices(areaIndices, idx, (int)paintSize);
                            break;
                    }

                    paintAreaIndices.AddRange(areaIndices);
                }
            }

            // Here the tiles are actually painted. With previousIndex null both ends are index,
            // giving a single stamp. A shape other than Square or Circle paints nothing and yields
            // an empty list.
            switch (paintShape)
            {
                case PaintShape.Square:
                    PaintingUtility.StrokeLineWithSquare(system,
                                                         index,
                                                         previousIndex ?? index,
                                                         (int)paintSize,
                                                         new PaintingArgs
                                                         {
                                                             brush = element.Brush,
                                                             fillRatePercentage = 100,
                                                             variation = variation,
                                                         });

                    break;

                case PaintShape.Circle:
                    PaintingUtility.StrokeLineWithCircle(system,
                                                         index,
                                                         previousIndex ?? index,
                                                         (int)paintSize,
                                                         new PaintingArgs
                                                         {
                                                             brush = element.Brush,
                                                             fillRatePercentage = 100,
                                                             variation = variation,
                                                         });
                    break;
            }

            if (!system.BulkEditMode)
            {
                foreach (TileIndex idx in paintAreaIndices)
                {
                    // Shape indices near an edge can fall outside the system, so each one is
                    // bounds-checked before its tile is read.
                    if (system.InBounds(idx))
                    {
                        TileData tile = system.GetTileOrNull(idx);

                        if (tile != null)
                        {
                            var go = tile.GetGameObject();
                            SetBrushObjectData(go, system, element, idx, tile, true);
                        }
                    }
                }
            }
            return paintAreaIndices;
        }

        return null;
    }

    /// <summary>
    /// Unlike PaintTile, the line is painted without linked elements and without
    /// SetBrushObjectData, and paintAroundExistingTiles is false.
    /// </summary>
    public virtual void PaintLine(RotorzTileSystem system, LevelElement element, TileIndex startIndex, TileIndex endIndex, int variation = 0)
    {
        PaintingUtility.PaintLine(system,
            startIndex, 
            endIndex, 
            new PaintingArgs
            {
                brush = element.Brush,
                fillRatePercentage = 100,
                variation = variation,
                paintAroundExistingTiles = false,
            });
    }

    /// <summary>
    /// Erases every in-bounds cell on the line from startIndex to endIndex and refreshes its
    /// neighbours, all inside one bulk edit.
    /// </summary>
    public virtual void EraseLine(RotorzTileSystem system, LevelElement element, TileIndex startIndex, TileIndex endIndex)
    {
        var lineIndices = new List<TileIndex>();
        PaintingUtility.GetLineIndices(lineIndices, startIndex, endIndex);

        system.BeginBulkEdit();
        foreach (TileIndex idx in lineIndices)
        {
            if (system.InBounds(idx))
            {
                system.EraseTile(idx);
                system.RefreshSurroundingTiles(idx);
            }
        }
        system.EndBulkEdit();
    }

    public virtual void PaintRectangle(RotorzTileSystem system, LevelElement element, TileIndex startIndex, TileIndex endIndex, bool fill, int variation = 0)
    {
        PaintingUtility.PaintRectangle(
            system,
            startIndex, 
            endIndex, 
            fill,
            new PaintingArgs
            {
                brush = element.Brush,
                fillRatePercentage = 100,
                variation = variation,
                paintAroundExistingTiles = false,
            });
    }

    /// <summary>
    /// Erases the clamped rectangle between two corners: the whole area when fill is true, else
    /// only its border. For example, corners (2,3) and (0,5) give rows 0 to 2 and columns 3 to 5;
    /// without fill, rows 0 and 2 are erased fully and row 1 only at columns 3 and 5.
    /// </summary>
    public virtual void EraseRectangle(RotorzTileSystem system, LevelElement element, TileIndex startIndex, TileIndex endIndex, bool fill)
    {
        system.BeginBulkEdit();

        // Corners are ordered and clamped into the system. If both corners lie beyond the same
        // edge, min ends up past max and nothing is erased.
        GetRectangleBoundsClamp(system, startIndex, endIndex, out startIndex, out endIndex);
        var index = new TileIndex();
        for (index.row = startIndex.row; index.row <= endIndex.row; index.row++)
        {
            for (index.column = startIndex.column; index.column <= endIndex.column; index.column++)
            {
                if (fill
                    || index.column == startIndex.column
                    || index.column == endIndex.column
                    || index.row == startIndex.row
                    || index.row == endIndex.row)
                {
                    system.EraseTile(index);
                    system.RefreshSurroundingTiles(index);
                }
            }
        }

        system.EndBulkEdit();
    }

    private static void GetRectangleBoundsClamp(RotorzTileSystem system,
                                                TileIndex anchor,
                                                TileIndex target,
                                                out TileIndex min,
                                                out TileIndex max,
                                                bool uniform = false)
    {
        GetRectangleBounds(anchor, target, out min, out max, uniform);
        if (min.row < 0) min.row = 0;
        if (min.column < 0) min.column = 0;
        if (max.row >= system.RowCount) max.row = system.RowCount - 1;
        if (max.column >= system.ColumnCount) max.column = system.ColumnCount - 1;
    }

    /// <summary>
    /// With uniform set, the target moves to make a square whose side spans the larger of the two
    /// distances. For example, anchor (5,5) and target (7,2) give magnitude 3, the target becomes
    /// (8,2), and the result is min (5,2) and max (8,5).
    /// </summary>
    private static void GetRectangleBounds(TileIndex anchor,
                                           TileIndex target,
                                           out TileIndex min,
                                           out TileIndex max,
                                           bool uniform)
    {
        if (uniform)
        {
            int magnitude = Mathf.Max(Mathf.Abs(target.row - anchor.row), Mathf.Abs(target.column - anchor.column));
            target.row = target.row < anchor.row ? anchor.row - magnitude : anchor.row + magnitude;
            target.column = target.column < anchor.column ? anchor.column - magnitude : anchor.column + magnitude;
        }

        min.row = Mathf.Min(anchor.row, target.row);
        min.column = Mathf.Min(anchor.column, target.column);
        max.row = Mathf.Max(anchor.row, target.row);
        max.column = Mathf.Max(anchor.column, target.column);
    }

    /// <summary>
    /// Applies the element's settings to a painted tile's object: name, tags, custom asset,
    /// shadows, an Identifier if requested, and optionally a sorting layer on every child Renderer.
    /// A null object or element returns before anything changes.
    /// </summary>
    public virtual void SetBrushObjectData(GameObject go, RotorzTileSystem system, LevelElement element, TileIndex index, TileData tile, bool sendPaintMessage)
    {
        if (go == null || element == null)
        {
            return;
        }
        

        go.name = element.name;
        if (element.Tags != 0)
        {
            go.AddTags(element.Tags);
        }

        go.CleanName();
        go.LoadCustomAsset(element.CustomAsset);
        go.SetShadows(element.CastShadows, element.ReceiveShadows);

        // The GetComponent check keeps a repaint from adding a second Identifier.
        if (element.AddIdentifier && go.GetComponent<Identifier>() == null)
        {
            go.AddComponent<Identifier>();
        }

        if (element.OverrideSortingLayer)
        {
            Renderer[] trends = go.GetComponentsInChildren<Renderer>();
            foreach (Renderer trend in trends)
            {
                trend.sortingLayerName = element.SortingLayer;
            }
        }

        if (Execution.SceneMode == Execution.Mode.Edition)
        {
            element.ShowEditorPreview(go);
        }

        if (sendPaintMessage)
        {
            // DontRequireReceiver stops Unity from logging an error when no component on the
            // object or its children defines OnPaint.
            go.BroadcastMessage("OnPaint", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Places the decor found in Decors under guid at the given x and y, with z taken from the
    /// decor system's transform. It then registers the decor with the system and broadcasts
    /// OnPaint. A null or destroyed decorSystem fails Unity's object bool check and gives null.
    /// </summary>
    public virtual Decor PaintDecor(DecorSystem decorSystem,
                                    string guid,
                                    LevelElement element,
                                    Vector3 position,
                                    int sortingOrder,
    	                            bool hFlip,
    	                            bool vflip)
    {
        if(decorSystem)
        {
            var go = Decor.InstantiateDecor(Decors, guid, new Vector3(position.x, position.y, decorSystem.transform.position.z), decorSystem.SortingLayer, sortingOrder, hFlip, vflip);
            var decor = decorSystem.AddDecor(go, guid, sortingOrder,hFlip, vflip);
            decor.GameObject.BroadcastMessage("OnPaint", SendMessageOptions.DontRequireReceiver);
            return decor;            
        }
        return null;
    }

    #endregion Paint Brushes

    #endregion Tile System
    #endregion Editing

    #region Level

    /// <summary>
    /// Empty hook that subclasses may override.
    /// </summary>
    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Called by LoadLevel before reading the level, so the finished and paused flags and
    /// Identifier entries from the previous level do not carry over. The link canvas is cleared
    /// only in Edition mode and only when an instance already exists.
    /// </summary>
    protected void ResetLevelStates()
    {
        GameConf.LevelFinished = false;
        GameConf.Paused = false;
        Identifier.Clear();

        if (Execution.SceneMode == Execution.Mode.Edition && LinkCanvas.HasInstance())
        {
            LinkCanvas.Instance.Clear();
        }
    }

    #endregion Level
}
