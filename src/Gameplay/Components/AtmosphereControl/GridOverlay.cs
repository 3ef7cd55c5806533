/*
 * Draws a wireframe grid with immediate-mode GL lines after the camera renders, sized from the
 * level editor's first tile system each time a level loads. OnLevelLoaded writes StartPosition,
 * GridSize and CellSize, and OnPostRender reads them every frame, building its line material
 * lazily on first use. Lines whose fixed coordinate lies outside the camera's visible world
 * rectangle are skipped.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class GridOverlay : BaseComponent
{
    [SerializeField]
    private LevelEditorManager levelEditor;
    [SerializeField]
    private Camera camera;
    [SerializeField]
    private Shader lineShader;

    [FormerlySerializedAs("startPos")]
    public Vector3 StartPosition;
    [FormerlySerializedAs("gridSize")]
    public Vector3 GridSize;
    [FormerlySerializedAs("cellSize")]
    public Vector3 CellSize;
    [SerializeField]
    private Color color = new Color(1, 1, 1, 0.25f);

    private Material lineMaterial;

    protected override void OnAwake()
    {
        LevelLoaderManager.OnLevelLoaded += OnLevelLoaded;
    }

    public void OnDestroy()
    {
        LevelLoaderManager.OnLevelLoaded -= OnLevelLoaded;
    }

    /// <summary>
    /// Switches the component off at start; the level-load subscription made in OnAwake is on a
    /// static event, so the grid values still update while disabled.
    /// </summary>
    public void Start()
    {
        enabled = false;
    }

    private void OnLevelLoaded(bool b)
    {
        // Assumes at least one tile system. The start sits RowCount cell heights below the tile
        // system's position, making it the grid's bottom-left corner, and takes its z from the
        // main camera.
        var firstTileSystem = levelEditor.TileSystems.First().Value;
        GridSize = new Vector3(firstTileSystem.ColumnCount, firstTileSystem.RowCount, 1);
        StartPosition = new Vector3(
            firstTileSystem.transform.position.x,
            firstTileSystem.transform.position.y - (firstTileSystem.RowCount * firstTileSystem.CellSize.y),
            ComponentSingleton<CameraManager>.Instance.MainCamera.transform.position.z
        );
        CellSize = firstTileSystem.CellSize;
    }

    private void CreateLineMaterial()
    {
        // Unity's null check recreates the material if it was destroyed; HideAndDontSave keeps it
        // out of the hierarchy and out of saved scenes.
        if (!lineMaterial)
        {
            lineMaterial = new Material(lineShader)
            {
                hideFlags = HideFlags.HideAndDontSave,
            };
        }
    }

    private void OnPostRender()
    {
        CreateLineMaterial();
        // set the current material
        lineMaterial.SetPass(0);

        GL.Begin(GL.LINES);
        GL.Color(this.color);

        var left = camera.ScreenToWorldPoint(Vector3.zero);
        var right = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        float x;
        float y;


        // Loops are inclusive, so N cells give N+1 lines. For example, GridSize (4,3,1) draws 5
        // vertical and 4 horizontal lines on each of the layers z=0 and z=1.
        for (var z = 0; z <= GridSize.z; z++)
        {
            var zPos = z * CellSize.z;
            // Draw vertical lines
            for (var project = 0; project <= GridSize.x; project++)
            {
                x = StartPosition.x + (project * CellSize.x);
                if (x >= left.x && x <= right.x)
                {
                    GL.Vertex3(x, StartPosition.y, zPos);
                    GL.Vertex3(x, StartPosition.y + (GridSize.y * CellSize.y), zPos);
                }
            }
            // Draw horizontal lines
            for (var level = 0; level <= GridSize.y; level++)
            {
                y = StartPosition.y + (level * CellSize.y);
                if (y >= left.y && y <= right.y)
                {
                    GL.Vertex3(StartPosition.x, y, zPos);
                    GL.Vertex3(StartPosition.x + (GridSize.x * CellSize.x), y, zPos);
                }
            }
        }

        // Draw vertical lines for Z axis
        if (GridSize.z > 1)
        {
            // Depth lines only appear when GridSize.z exceeds 1, which OnLevelLoaded's z of 1 does
            // not.
            for (var project = 0; project <= GridSize.x; project++)
            {
                for (var level = 0; level <= GridSize.y; level++)
                {
                    x = StartPosition.x + (project * CellSize.x);
                    y = StartPosition.y + (level * CellSize.y);
                    if (x >= left.x && x <= right.x &&
                        y >= left.y && y <= right.y)
                    {
                        GL.Vertex3(x, y, StartPosition.z);
                        GL.Vertex3(x, y, StartPosition.z + (CellSize.z * GridSize.z));
                    }
                }
            }
        }

        GL.End();
    }
}
