/*
 * Runs the level editor scene on top of the shared level loader: on start it either loads the
 * Level passed in the scene parameters or builds a new one, and then centers or restores the
 * camera when OnLevelLoaded is raised. Painting goes through the base class and then adds
 * editor-only pieces to the created objects: colliders, selection children, extents and
 * ObjectSettings. Saving writes the level and its metadata as two files and hands both to
 * LevelPreloader. LoadLevel later reads the metadata back from LevelPreloader.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Framework.Inputs;
using SOLVAZO.LevelEditor;
using PaintShape = SOLVAZO.LevelEditor.Toolbox.PaintShape;
using UnityEngine;
using Rotorz.Tile;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class LevelEditorManager : LevelLoaderManager
{
    [SerializeField]
    private Events events;
    
    private LevelSettings LevelSettings
    {
        get
        {
            return LevelSettings.Instance;
        }
    }

    private Transform CameraTransform
    {
        get
        {
            return CameraManager.Instance.transform;
        }
    }

    private CameraScroll CameraScroll
    {
        get
        {
            return CameraManager.Instance.Scroll;
        }
    }    

    /// <summary>
    /// Reused buffer of cells for one EraseTile call; it is filled, erased and then cleared before
    /// the call returns.
    /// </summary>
    private readonly List<TileIndex> tilesToErase = new List<TileIndex>();
    /// <summary>
    /// Holds the assigned sprite until OnAwake replaces it with a hidden instance, which PaintDecor
    /// and SetBrushObjectData pass to the ObjectSettings they initialize.
    /// </summary>
    public tk2dBaseSprite MoverPreview;
    
    public Level CurrentLevel { get; private set; }

    /// <summary>
    /// Name of the input context that was active when inputs were last disabled, or null when there
    /// was none.
    /// </summary>
    private static string defaultInputContext;

    /// <summary>
    /// Disabling remembers the current context's name and then sets no context. Enabling restores
    /// that name only when one was saved. The saved name is not cleared, so later enables reuse it.
    /// </summary>
    public static void EnableInputs(bool enabled)
    {
        if (!enabled)
        {
            var context = InputManager.Instance.CurrentContext;
            defaultInputContext = context == null ? null : context.Name;
            InputManager.Instance.SetCurrentContext((string) null);
        }
        else
        {
            if (!StringExtensions.IsNullOrEmpty(defaultInputContext))
            {
                InputManager.Instance.SetCurrentContext(defaultInputContext);
            }
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        // Camera scrolling is left unbounded in the editor.
        CameraScroll.BoundsType = CameraManager.BoundsType.None;
        // Works on a copy of the serialized sprite, which starts hidden.
        MoverPreview = Instantiate(MoverPreview);
        MoverPreview.enabled = false;

        // Paired with the unsubscribe in OnDestroy.
        OnLevelLoaded += OnLoad;

        // The editor UI has its own scene, which is loaded additively only when no LevelEditorUi
        // exists yet.
        if (!ComponentSingleton<LevelEditorUi>.HasInstance())
        {
            SceneManager.LoadScene("EditorMainUiScene", LoadSceneMode.Additive);
        }
    }

    private void Start()
    {
        CursorManager.ShowCursor(true, true);

        StartCoroutine(LoadLevelOnStart());

        AchievementManager.Instance.UnlockAchievement(AchievementType.StarterPack);
    }

    private IEnumerator LoadLevelOnStart()
    {
        //Dirty hack to make sure every component in level editor scene is
        //registered before calling anything in LevelLoaderManager. We could
        //fix this another way, but this should do the job for now.
        yield return Wait.ForEndOfFrame;

        // The two keys are checked independently. If both "level" and "new_level" are present, the
        // given level is loaded first and then replaced by a newly created one. Empty parameters
        // load nothing here.
        if (!SceneLoader.Instance.CurrentSceneParams.IsEmpty)
        {
            if (SceneLoader.Instance.CurrentSceneParams.ContainsKey("level"))
            {
                CurrentLevel = SceneLoader.Instance.CurrentSceneParams.GetValue<Level>("level");
                LoadLevel(CurrentLevel);
            }

            if (SceneLoader.Instance.CurrentSceneParams.ContainsKey("new_level"))
            {
                var newLevelParams = SceneLoader.Instance.CurrentSceneParams.GetValue<NewLevelParams>("new_level");
                CreateLevel(newLevelParams);
            }
        }        
    }

    protected override void LoadLevel(Level levelToLoad)
    {
        base.LoadLevel(levelToLoad);

        // Takes the metadata from the level LevelPreloader currently holds, which SaveLevel keeps
        // in step with CurrentLevel.
        LevelMetadata = LevelPreloader.CurrentLevel.LevelMetadataFile;
    }

    public void ReloadLevel()
    {
        // Restarts the editor scene with the current level under "level", which LoadLevelOnStart
        // reads back.
        SceneLoader.Instance.LoadNextScene("EditorMainScene", nextSceneParams: Parameters.Set(new object[] { "level", CurrentLevel }));
    }

    public void CreateLevel(string levelName)
    {
        // Surrounding whitespace is dropped before comparing. If the current level is "Cave", then
        // "  Cave " just saves that level again, while "Cave2" creates a new Level and saves the
        // open content under it.
        levelName = levelName.Trim();
        if (levelName != CurrentLevel.Name)
        {
            CurrentLevel = LevelManager.CreateLevel(levelName);
        }

        //Here we save the new Level
        SaveLevel();
    }

    public void OnLoad(bool newLevel)
    {
        // Only the Gameplay layer is used to place the camera.
        var system = TileSystems[TileSystemLayer.LayerType.Gameplay];
        if (newLevel)
        {
            // Targets the middle of the grid, with rows running downward: for 40 columns and 20
            // rows this is (20, -10). The point is then snapped to the world position of the
            // nearest tile.
            var pos = new Vector3(system.ColumnCount / 2f, -system.RowCount / 2f, system.transform.position.z);
            var centerIndex = system.ClosestTileIndexFromWorld(pos);

            pos = system.WorldPositionFromTileIndex(centerIndex, true);

            CameraTransform.SetX(pos.x);
            CameraTransform.SetY(pos.y);

            // Records the centered position so the level reopens at the same spot.
            LevelSettings.SaveCameraPosition(new Vector2(pos.x, pos.y));
        }
        else
        {
            // An existing level puts the camera back where LevelSettings recorded it.
            LevelSettings.SetCameraPosition(CameraTransform);
        }
        
        // Zoom is reset to the editor default in both cases.
        LevelSettings.CameraZoom.SetZoom(GameConf.DefaultEditorZoom, false);
    }

    /// <summary>
    /// Create a new Level
    /// </summary>
    /// <param name="levelParams">New Level parameters</param>
    private void CreateLevel(NewLevelParams levelParams)
    {
        // The tile and decor systems must exist before the SaveLevel call at the end, because it
        // serializes them.
        CreateTileSystems(levelParams);
        CreateDecorSystems(); 
        
        CurrentLevel = LevelManager.CreateLevel(levelParams.LevelName);
        // The metadata takes the new level's id, so the .lvlm file saved below belongs to this
        // level.
        LevelMetadata.Id = CurrentLevel.Id;
        LevelSettings.Initialize();
        // Raising OnLevelLoaded(true) reaches OnLoad, which centers the camera on the new grid.
        IsLevelLoaded = true;
        if (OnLevelLoaded != null)
        {
            OnLevelLoaded(true);
        }

        //Here we save the new Level
        SaveLevel();
    }

    #region Drag N Drop Methods

    /// <summary>
    /// Erases one stroke of paintShape and paintSize. The stroke is stamped around index, or along
    /// the line from previousIndex to index when the pointer has moved. All of this runs inside one
    /// bulk edit.
    /// </summary>
    public void EraseTile(TileSystem tileSystem, TileIndex index, PaintShape paintShape, uint paintSize, TileIndex? previousIndex = null)
    {
        var tile = tileSystem.GetTileOrNull(index);

        //Custom case : This is case for Linked thing (Lever and DoorV2): When we erase a Lever, the DoorV2 must be erase too
        if (tile != null && BrushNameGuids.ContainsKey(tile.brush.name))
        {
            var elementGuid = BrushNameGuids[tile.brush.name];
            var element = Brushes[elementGuid];
            if (element.LinkElement)
            {
                // The linked erase runs before this call fills tilesToErase, and it clears that
                // shared list on its way out, so the list is empty again here.
                EraseTile(TileSystems[element.LinkedElement.Layer], index, paintShape, paintSize, previousIndex);
            }
        }
        //!-> Case for Lever and DoorV2

        if (previousIndex == null || previousIndex == index) 
        {
            // A single point, or the same index repeated, uses only the shape around index. Shapes
            // other than Square and Circle add no cells.
            switch (paintShape)
            {
                case PaintShape.Square:
                    PaintingUtility.GetSquareIndices(tilesToErase, index, (int) paintSize);
                    break;
                case PaintShape.Circle:
                    PaintingUtility.GetCircleIndices(tilesToErase, index, (int) paintSize);
                    break;
            }
            
        } 
        else 
        {
            // Dragging stamps the shape at every cell on the line between the two indices. For
            // example, a drag from column 2 to column 5 on one row stamps it at columns 2, 3, 4
            // and 5.
            var end = previousIndex.Value;
            var lineIndices = new List<TileIndex>();
            PaintingUtility.GetLineIndices(lineIndices, index, end);

            var squareIndices = new List<TileIndex>();

            foreach (var lineIndex in lineIndices)
            {
                switch (paintShape)
                {
                    case PaintShape.Square:
                        PaintingUtility.GetSquareIndices(squareIndices, lineIndex, (int) paintSize);
                        break;
                    case PaintShape.Circle:
                        PaintingUtility.GetCircleIndices(squareIndices, lineIndex, (int) paintSize);
                        break;
                }
                tilesToErase.AddRange(squareIndices);
            }
        }

        tileSystem.BeginBulkEdit();

        foreach (var eraseIndex in tilesToErase)
        {
            // Shapes near the grid edge can reach outside it, and those indices are skipped.
            if (tileSystem.InBounds(eraseIndex))
            {
                tileSystem.EraseTile(eraseIndex);
                // Neighbours are refreshed after each erase so that tiles depending on adjacent
                // cells update.
                tileSystem.RefreshSurroundingTiles(eraseIndex);
            }
        }

        tileSystem.EndBulkEdit();
    
        // Leaves the shared buffer empty for the next call.
        tilesToErase.Clear();
    }
    #endregion

    #region Tool Box Methods

    public void ShowTileSystem(TileSystemLayer.LayerType layer, bool visible)
    {
        // Visibility is the layer object's active state.
        TileSystems[layer].gameObject.SetActive(visible);
    }

    public bool IsTileSystemVisible(TileSystemLayer.LayerType layer)
    {
        // Uses activeInHierarchy, so a layer also reads as hidden when one of its parents is
        // inactive.
        return TileSystems[layer].gameObject.activeInHierarchy;
    }

    public void ShowDecorSystem(DecorSystemLayer.LayerType layer, bool visible)
    {
        DecorSystems[layer].gameObject.SetActive(visible);
    }

    public bool IsDecorSystemVisible(DecorSystemLayer.LayerType layer)
    {
        return DecorSystems[layer].gameObject.activeInHierarchy;
    }
    #endregion

    #region Save/Load Methods
    /// <summary>
    /// Save a level to source mode selected
    /// </summary>
    public void SaveLevel()
    {
        // Writes <name>.lvl with the tiles, decors and placed objects, and <name>.lvlm with the
        // metadata. Both go into the current levels folder, which is created if missing.
        var levelName = CurrentLevel.Name;

        var path = LevelManager.CurrentLevelsPath;
        var levelFileName = Path.Combine(path, levelName + ".lvl");
        var levelMetadataFileName = Path.Combine(path, levelName +".lvlm");
        // Files are written read-only when the source mode is OfficialLevels. Overwrite lets each
        // save replace the earlier files.
        var readOnly = LevelManager.Mode == LevelManager.SourceMode.OfficialLevels;

        FileHelper.CreateDirectoryIfNotExist(path);

        var level = new SerializableLevel(levelName, TileSystems.Values, DecorSystems.Values, GameObjectsContainer.gameObject.GetChildren());
        Serializer.SerializeObjectToFile(levelFileName, level, password: null, readOnly:readOnly, overwrite:true);
        // Can not be encrypted => problematic in shared mode.
        Serializer.SerializeObjectToFile(levelMetadataFileName, LevelMetadata, password: null, readOnly: readOnly, overwrite: true);

        // Keeps the preloader in step with what was just written.
        LevelPreloader.SetCurrentLevel(CurrentLevel, level, LevelMetadata);
    }
    #endregion

    #region Paint Methods
    public override Decor PaintDecor(DecorSystem decorSystem, string guid, LevelElement element, Vector3 wordPosition, int sortingOrder, bool hFlip, bool vflip)
    {
        // A null result from the base class is returned without any additions.
        var decor = base.PaintDecor(decorSystem, guid, element, wordPosition, sortingOrder, hFlip, vflip);
        if (decor != null)
        {
            // Adds a collider, a highlight and a DecorEraser bound to this decor and its system.
            decor.GameObject.AddComponent<MeshCollider>();
            decor.GameObject.AddComponent<Highlight>();
            var eraser = decor.GameObject.AddComponent<DecorEraser>();
            eraser.Decor = decor;
            eraser.Decors = decorSystem;
            
            // Reuses an ObjectSettings found in the children before adding a new one.
            var settings = decor.GameObject.GetComponentInChildren<ObjectSettings>();
            if (settings == null)
            {
                settings = decor.GameObject.AddComponent<ObjectSettings>();
            }

            settings.Initialize(decorSystem, decor, element, MoverPreview);
        }

        return decor;
    }

    public override IList<TileIndex> PaintTile(TileSystem system, LevelElement element, TileIndex index, PaintShape paintShape, uint paintSize, TileIndex? previousIndex = null, int variation = 0, bool refreshSurrounding = false)
    {
        // Adds nothing to the base painting.
        return base.PaintTile(system, element, index, paintShape, paintSize, previousIndex, variation, refreshSurrounding);
    }

    public override void SetBrushObjectData(GameObject go, TileSystem system, LevelElement element, TileIndex index, TileData tile, bool sendPaintMessage)
    {
        // The base call always runs, but the editor additions below need all four of go, system,
        // element and tile to be non-null.
        base.SetBrushObjectData(go, system, element, index, tile, sendPaintMessage);

        if (go != null && system != null && element != null && tile != null)
        {
            go.AddTags(Tag.Tile);

            // An element larger than one cell gets a TileExtent that fills the other cells of its
            // footprint.
            if (element.Size.x > 1 || element.Size.y > 1)
            {
                var tileExtent = go.AddComponent<TileExtent>();
                tileExtent.Tiles = system;
                tileExtent.ParentIndex = index;
                tileExtent.Pivot = element.Pivot;
                tileExtent.Size = element.Size;
                tileExtent.PaintChildrenExtents();
            }

            // Footprint corners from the pivot. With Size (3,2), Pivot (1,0) and index row 5,
            // column 10, start is (5,9) and end is (5+2-0-1, 10+3-1-1) = (6,11), so rows 5–6 and
            // columns 9–11.
            var startIndex = new TileIndex(index.row - (int)element.Pivot.y, index.column - (int)element.Pivot.x);
            var endIndex = new TileIndex(index.row + (int)element.Size.y - (int)element.Pivot.y - 1, index.column + (int)element.Size.x - (int)element.Pivot.x - 1);

            if (element.AddColliderInEditor)
            {
                // A selection child loaded from Resources carries the EditorSelector and
                // BoxCollider that point at go. It copies go's tags, which already include Tile.
                var prefab = UnityEngine.Resources.Load<GameObject>("Prefabs/EditorSelection");
                var selectionGo = (GameObject)Instantiate(prefab);
                selectionGo.CleanName();
                selectionGo.transform.parent = go.transform;
                selectionGo.transform.localPosition = Vector3.zero;
                selectionGo.transform.localScale = Vector3.one;
                selectionGo.SetTags(go.GetTags());

                var editorSelector = selectionGo.GetComponent<EditorSelector>();
                editorSelector.Target = go;

                var collider = selectionGo.GetComponent<BoxCollider>();
                var start = system.WorldPositionFromTileIndex(startIndex, true);
                var size = (system.WorldPositionFromTileIndex(endIndex, true) - start);
                var pos = start + size / 2;
                var offset = selectionGo.transform.position - pos;

                // The box takes the footprint's cell counts as its size. Its center is shifted
                // from the selection object's position to the midpoint between the first and last
                // cell positions.
                collider.size = new Vector3(element.Size.x, element.Size.y, 1);
                collider.center = -offset;

                if (element.FitEditorCollider)
                {
                    // With FitEditorCollider, the collider is added to the BoxResizer's
                    // Colliders3D list, but only if go has a BoxResizer.
                    var boxerResizer = go.GetComponent<BoxResizer>();
                    if (boxerResizer != null)
                    {
                        boxerResizer.Colliders3D.Add(collider);
                    }
                }
            }

            if (element.AddObjectSettings)
            {
                var settings = go.GetComponentInChildren<ObjectSettings>();
                if (settings == null)
                {
                    settings = go.AddComponent<ObjectSettings>();
                }
                // The settings are marked visible in the editor and then initialized with this
                // manager and the preview sprite.
                settings.EditorVisibility = true;

                settings.Initialize(system, index, element, this, MoverPreview);
            }
        }
    }
    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Undoes the subscription made in OnAwake.
        OnLevelLoaded -= OnLoad;
    }

    /// <summary>
    /// UnityEvents for layer and tool changes, set up through serialization.
    /// </summary>
    [System.Serializable]
    private class Events
    {
        public UnityEvent OnLayerChanged;
        public UnityEvent OnToolChanged;
    }
}
