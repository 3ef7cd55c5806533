/*
 * Draws, after each camera render, a preview of what the current paint tool would place at the
 * hovered tile. Outside code supplies the state it reads: TileSystem, Index, Brush, Element,
 * Visible, and the StartPosition/EndPosition pair for line and rectangle strokes. OnPostRender
 * picks the preview from the Toolbox singleton. Square or circle outlines are used for shaped
 * brushes larger than one. SelectVariation then DrawOrientedBrush or DrawGameObject handle
 * single-tile brushes. Two reusable Vectrosity lines serve line and rectangle strokes.
 * CheckToolState runs before drawing so only the outline for the current shape stays active.
 */
using Rotorz.Tile;
using System;
using UnityEngine;
using SOLVAZO.LevelEditor;

/// <summary>
/// Corresponds to the preview texture for the currently selected brush in the Toolbox.
/// </summary>
public class BrushPreview : BaseComponent, IBrushContext
{
    /// <summary>
    /// Scratch tile passed to the brush's immediate preview; its orientation mask and tileset index
    /// are rewritten on every oriented draw.
    /// </summary>
    private readonly TileData previewTile = new TileData();
    /// <summary>
    /// Object preview instance; it is rebuilt only when Element changes, as tracked by
    /// currentElement.
    /// </summary>
    private GameObject previewObject;
    private EditorPreview preview;
    private LevelElement currentElement;
    /// <summary>
    /// Atlas material the current copy in material was made from, so a new copy is made only when
    /// the tileset changes.
    /// </summary>
    private Material tilesetMaterial;
    private Material material;
    /// <summary>
    /// Closed five-point outline shared by the square brush shape and the rectangle tool; the fifth
    /// point repeats the first.
    /// </summary>
    private Vectrosity.VectorLine squareLine;
    private Vectrosity.VectorLine line;
    public Canvas LineCanvas;
    public Material PreviewMaterial;
    public RadiusPreview CirclePreview;
    /// <summary>
    /// Stroke ends for the line and rectangle tools, set from outside; both must have values and
    /// differ for a shape to be drawn.
    /// </summary>
    public Nullable<Vector2> StartPosition;
    public Nullable<Vector2> EndPosition;

    public TileSystem TileSystem { get; set; }
    public TileIndex Index { get; set; }
    public Brush Brush { get; set; }
    public int Variation { get; set; }
    public LevelElement Element { get; set; }
    public bool Visible { get; set; }
    public int Row { get { return Index.row; } }
    public int Column { get { return Index.column; } }

    protected override void OnAwake()
    {
        base.OnAwake();
        // Replaces the prefab reference with a scene instance, so later code moves and resizes the
        // copy rather than the asset.
        CirclePreview = Instantiate(CirclePreview);
        CirclePreview.CleanName();
        CirclePreview.gameObject.SetActive(false);
        // Point arrays are sized once here (5 for the closed square, 2 for the segment) and are
        // only overwritten in place later.
        squareLine = Vectrosity.VectorLine.SetLine(Color.white, new Vector3[5]);
        line = Vectrosity.VectorLine.SetLine(Color.white, new Vector3[2]);
        line.color = squareLine.color = Color.white;
        line.joins = squareLine.joins = Vectrosity.Joins.Weld;
        squareLine.SetWidth(1.5f);
        line.SetWidth(3);
    }

    private void CheckToolState()
    {
        if (CirclePreview == null) return;
        // Hides every outline first, then re-enables only the one matching the current shape, so a
        // shape change never leaves a stale outline showing.
        line.active = squareLine.active = false;
        CirclePreview.gameObject.SetActive(false);
        if (Element != null && Element.PaintingMode == LevelElement.PaintMode.AllowStrokesWithShapes)
        {
            switch (ComponentSingleton<Toolbox>.Instance.CurrentPaintMode)
            {
                case Toolbox.PaintMode.Brush:
                    switch (ComponentSingleton<Toolbox>.Instance.BrushShape)
                    {
                        case Toolbox.PaintShape.Square:
                            squareLine.active = true;
                            break;
                        case Toolbox.PaintShape.Circle:
                            // A circle is shown only for sizes above 1; size 1 falls back to the
                            // single-tile preview in OnPostRender.
                            CirclePreview.gameObject.SetActive(ComponentSingleton<Toolbox>.Instance.BrushSize > 1);
                            break;
                    }
                    break;
            }
        }
    }

    private void OnPostRender()
    {
        // Don't try and paint before this component is ready.
        if (Brush == null || TileSystem == null || Element == null)
            return;
        // Mouse in playable area and Brush paint mode selected.
        if (!MouseHelper.IsMouseUseable(false)
            || ComponentSingleton<Toolbox>.Instance.CurrentToolType != Toolbox.ToolType.Paint
            || ComponentSingleton<Toolbox>.Instance.CurrentToolMode != Toolbox.ToolMode.Tiles
            || ComponentSingleton<Toolbox>.Instance.CurrentPaintMode == Toolbox.PaintMode.Picker)
        {
            // Hides any object preview when the mouse is outside the usable area or another tool
            // or the picker is active.
            ShowObjectPreview(false);
            return;
        }

        CheckToolState();
        if (ComponentSingleton<Toolbox>.Instance.BrushSize > 1 && Element.PaintingMode == LevelElement.PaintMode.AllowStrokesWithShapes)
        {
            ShowObjectPreview(false);
            // Print shape preview
            switch (ComponentSingleton<Toolbox>.Instance.BrushShape)
            {
                case Toolbox.PaintShape.Square:
                    // Traced example for size 3: adjust 1.5, superAdjust .5, so with the tile at
                    // (x,y) the square spans x-1.5..x+1.5 and y-1.5..y+1.5. For size 4: adjust 2,
                    // superAdjust 1, so it spans x-1.5..x+2.5 and y-2.5..y+1.5.
                    bool even = ComponentSingleton<Toolbox>.Instance.BrushSize % 2 == 0;
                    float adjust = (float)ComponentSingleton<Toolbox>.Instance.BrushSize / 2f;
                    float superAdjust = even ? 1 : .5f;
                    Vector3 balance = TileSystem.WorldPositionFromTileIndex(Index, true);
                    // Image is lopsided, take care of that.
                    Vector3 balancedPosition = new Vector3(balance.x - .5f, balance.y + .5f);
                    squareLine.points3[0] = new Vector3(balancedPosition.x - adjust + superAdjust, balancedPosition.y - adjust - superAdjust, 0);
                    squareLine.points3[1] = new Vector3(balancedPosition.x + adjust + superAdjust, balancedPosition.y - adjust - superAdjust, 0);
                    squareLine.points3[2] = new Vector3(balancedPosition.x + adjust + superAdjust, balancedPosition.y + adjust - superAdjust, 0);
                    squareLine.points3[3] = new Vector3(balancedPosition.x - adjust + superAdjust, balancedPosition.y + adjust - superAdjust, 0);
                    squareLine.points3[4] = squareLine.points3[0];
                    squareLine.Draw3D();
                    break;
                case Toolbox.PaintShape.Circle:
                    CirclePreview.Target = CirclePreview.gameObject;
                    CirclePreview.Thickness = .1f;
                    // Diameter is twice the brush size, e.g. size 3 gives 6.
                    CirclePreview.Diameter = ComponentSingleton<Toolbox>.Instance.BrushSize * 2;
                    CirclePreview.UpdateSize();
                    CirclePreview.transform.position = TileSystem.WorldPositionFromTileIndex(Index, true);
                    break;
            }
        }
        else
        {
            switch (ComponentSingleton<Toolbox>.Instance.CurrentPaintMode)
            {
                case Toolbox.PaintMode.Brush:
                    TilesetBrush tilesetBrush;
                    BrushOrientation closestOrientation;
                    // A non-null tilesetBrush means a tile mesh preview. Otherwise a non-null
                    // orientation means an object preview. When Brush is not an OrientedBrush,
                    // both are null and nothing is drawn.
                    SelectVariation(out tilesetBrush, out closestOrientation);
                    if (tilesetBrush != null)
                    {
                        DrawOrientedBrush(tilesetBrush);
                    }
                    else if (closestOrientation != null)
                    {
                        DrawGameObject(closestOrientation);
                    }
                    break;
                case Toolbox.PaintMode.Line:
                    ShowObjectPreview(false);
                    if (!EndPosition.HasValue)
                    {
                        line.active = false;
                    }
                    else if (StartPosition.HasValue && EndPosition.HasValue)
                    {
                        // Stays hidden while both ends are equal, which happens at the start of a
                        // drag.
                        line.active = StartPosition.Value != EndPosition.Value;
                        if (line.active)
                        {
                            line.points3[0] = StartPosition.Value;
                            line.points3[1] = EndPosition.Value;
                            line.Draw3D();
                        }
                    }
                    break;
                case Toolbox.PaintMode.Rectangle:
                    ShowObjectPreview(false);
                    if (!EndPosition.HasValue)
                    {
                        squareLine.active = false;
                    }
                    else if (StartPosition.HasValue && EndPosition.HasValue)
                    {
                        squareLine.active = StartPosition.Value != EndPosition.Value;
                        if (squareLine.active)
                        {
                            squareLine.points3[0] = StartPosition.Value;
                            // The other two corners come from mixing the x of one end with the y
                            // of the other, giving an axis-aligned rectangle.
                            squareLine.points3[1] = new Vector3(EndPosition.Value.x, StartPosition.Value.y);
                            squareLine.points3[2] = EndPosition.Value;
                            squareLine.points3[3] = new Vector3(StartPosition.Value.x, EndPosition.Value.y);
                            squareLine.points3[4] = squareLine.points3[0];
                            squareLine.Draw3D();
                        }
                    }
                    break;
                case Toolbox.PaintMode.Picker:
                    break;
            }
        }
    }

    /// <summary>
    /// Cancels currently painting mouse stroke.
    /// </summary>
    public void CancelPaint()
    {
        // Clearing both positions also keeps the line and rectangle branches of OnPostRender
        // hidden on the next frames until new positions are set.
        squareLine.active = false;
        line.active = false;
        StartPosition = null;
        EndPosition = null;
    }

    /// <summary>
    /// Select variation to use for painting.
    /// </summary>
    /// <param name="tilesetBrush">Tileset brush.</param>
    /// <param name="closestOrientation">Non-null when a variation was selected.</param>
    private void SelectVariation(out TilesetBrush tilesetBrush, out BrushOrientation closestOrientation)
    {
        tilesetBrush = null;
        closestOrientation = null;
        // Retrieve brush context for managing oriented brush preview data
        var brushContext = Brush as OrientedBrush;
        if (brushContext == null)
            return;
        // Uses the orientation mask left by the last DrawOrientedBrush call, since this runs
        // before that method recomputes it.
        closestOrientation = brushContext.FindClosestOrientation(previewTile.orientationMask);
        // Update selected variation based on left/right arrows.
        if (closestOrientation.VariationCount <= 0)
            return;
        // Retrieve an existing tile with matching row/column for perusal.
        var tileDataAtIndex = TileSystem.GetTileOrNull(Row, Column);
        // Tile exists, cycle variation.
        if (tileDataAtIndex != null)
        {
            // Cycles to the next variation of an existing tile. For example, index 2 with 3
            // variations gives 3, which wraps to 0.
            Variation = tileDataAtIndex.variationIndex + 1;
            if (Variation >= closestOrientation.VariationCount)
                Variation = 0;
        }
        // Tile does not exist, retrieve the first one that is valid.
        else
        {
            Variation = 0;
        }
        tilesetBrush = closestOrientation.GetVariation(Variation) as TilesetBrush;
    }
    private void DrawOrientedBrush(TilesetBrush tilesetBrush)
    {
        ShowObjectPreview(false);
        // Orientation is computed from the neighbouring tiles at Row/Column in TileSystem for this
        // Brush.
        previewTile.orientationMask = (byte)OrientationUtility.DetermineTileOrientation(
                TileSystem,
                Row,
                Column,
                Brush,
                0
            );
        previewTile.tilesetIndex = 1;
        if (material == null)
            material = PreviewMaterial;
        previewTile.tilesetIndex = tilesetBrush.tileIndex;
        if (tilesetMaterial != tilesetBrush.Tileset.AtlasMaterial)
        {
            tilesetMaterial = tilesetBrush.Tileset.AtlasMaterial;
            // A copy of the atlas material is used, so the preview does not draw with the shared
            // asset itself.
            material = Instantiate(tilesetBrush.Tileset.AtlasMaterial);
        }
        if (Visible)
        {
            // Prepare matrix for rendering the tile using Preview rendering utility.
            ImmediatePreviewUtility.Matrix = TileSystem.transform.localToWorldMatrix;
            Brush.OnDrawImmediatePreview(this, previewTile, material, Brush);
        }
    }
    private void DrawGameObject(BrushOrientation closestOrientation)
    {
        var variation = closestOrientation.GetVariation(0) as GameObject;
        if (variation == null)
            return;
        // The object is reused while Element stays the same, so moving the mouse only repositions
        // it.
        if (currentElement != Element)
        {
            // Remove old object before instantiating new one.
            if (preview != null)
            {
                DestroyImmediate(preview.gameObject);
            }
            // The old preview object is destroyed at once, before the replacement is instantiated.
            DestroyImmediate(previewObject);
            previewObject = Instantiate(variation);
            currentElement = Element;
            // Load custom asset if it's the case ;)
            previewObject.LoadCustomAsset(Element.CustomAsset);
            previewObject.SetShadows(Element.CastShadows, Element.ReceiveShadows);
            // The preview goes on the Ignore Raycast layer, so raycasts do not hit it.
            previewObject.SetLayer("Ignore Raycast", true);
            preview = Element.ShowEditorPreview(previewObject, false);
        }

        if (previewObject != null && Visible)
        {
            ShowObjectPreview(true);
            // The prefab's own local offset is added to the tile's world position, so the preview
            // matches where a painted object sits.
            previewObject.transform.position = TileSystem.WorldPositionFromTileIndex(Index, true) + variation.transform.localPosition;
        }
    }
    private void ShowObjectPreview(bool show)
    {
        if (previewObject != null)
        {
            previewObject.SetActive(show);
        }
    }
}
