/*
 * Each frame, while the toolbox has the paint tool in tile mode, this reads the mouse buttons and
 * then acts by paint mode: freehand painting and erasing, line or rectangle drags, or picking a
 * brush from the tile under the cursor. SelectBrush(layer, brush) sets the target tile system and
 * brush; until it has run, painting and erasing do nothing. The mouse field, filled by
 * CheckInputs, is read by the other handlers in the same frame. previousTileIndex links cells from
 * frame to frame into strokes and is cleared whenever no button is held.
 */
using System;
using System.Collections.Generic;
using Rotorz.Tile;
using UnityEngine;

namespace SOLVAZO.LevelEditor
{
	public class TilePainter : EditorBaseMenu
	{
		[Serializable]
		private class Events
		{
			public LayerElementEvent OnSelectTile;
		}

		[SerializeField]
		private Events events;

		private TileSystem selectTileSystem;

		private LevelElement emptyBrush;

		public LevelElement SelectedBrush { get; private set; }

		private TileSystem paintTileSystem { get; set; }

		private BrushPreview BrushPreview => ComponentSingleton<LevelEditorUi>.Instance.BrushPreview;

		private TileIndex? previousTileIndex;

		private int currentVariation = 0;

		private TileIndex startIndex;

		private EditorMouse mouse;

		/// <summary>
		/// A null brush is ignored. Picker mode is switched back to Brush and the tool mode is set
		/// to Tiles, so the chosen brush can paint at once. The int layer is cast to a layer type
		/// to pick the tile system.
		/// </summary>
		public void SelectBrush(int layer, LevelElement brush)
		{
			if (brush == null)
			{
				return;
			}
			if (ComponentSingleton<Toolbox>.Instance.CurrentPaintMode == Toolbox.PaintMode.Picker)
			{
				ComponentSingleton<Toolbox>.Instance.CurrentPaintMode = Toolbox.PaintMode.Brush;
			}
			ComponentSingleton<Toolbox>.Instance.CurrentToolMode = Toolbox.ToolMode.Tiles;
			paintTileSystem = LevelEditor.TileSystems[(TileSystemLayer.LayerType)layer];
			SelectedBrush = brush;
		}

		private void Update()
		{
			if (!(LevelEditor == null) && !(ComponentSingleton<Toolbox>.Instance.CurrentToolType != Toolbox.ToolType.Paint) && !(ComponentSingleton<Toolbox>.Instance.CurrentToolMode != Toolbox.ToolMode.Tiles))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				// Must run before the mode handlers, since they read the mouse state it sets for
				// this frame.
				CheckInputs(SelectedBrush);
				switch (ComponentSingleton<Toolbox>.Instance.CurrentPaintMode)
				{
				case Toolbox.PaintMode.Brush:
					PaintBrush(ray);
					EraseBrush(ray);
					break;
				case Toolbox.PaintMode.Line:
					// PaintLine returns whether the left button is held, so erasing is only
					// handled on frames without a left drag.
					if (!PaintLine(ray))
					{
						EraseLine(ray);
					}
					break;
				case Toolbox.PaintMode.Rectangle:
					if (!PaintRectangle(ray))
					{
						EraseRectangle(ray);
					}
					break;
				case Toolbox.PaintMode.Picker:
					SelectBrush(ray);
					break;
				}
				// Clearing the previous cell ends the stroke, so the next press starts fresh
				// instead of joining the last cell.
				if (!mouse.IsPressed)
				{
					previousTileIndex = null;
				}
			}
		}

		private void PaintBrush(Ray ray)
		{
			if (!LevelEditor)
			{
				return;
			}
			if (paintTileSystem == null)
			{
				return;
			}
			// Outside the grid rectangle the preview brush is cleared and previousTileIndex is
			// left as it was.
			if (IsInTileSystemBound(ray))
			{
				TileIndex tileIndex = paintTileSystem.ClosestTileIndexFromRay(ray);
				UpdateBrushPreview(tileIndex);
				if (mouse.IsPressed && mouse.ButtonPressed == MouseButton.Left)
				{
					// Paints only on a new cell or at the start of a press, so holding the cursor
					// still does not repaint every frame.
					if (previousTileIndex != tileIndex || !previousTileIndex.HasValue)
					{
						// A stroke continues only for brushes that allow strokes and only when a
						// previous cell is known; previousTileIndex is then passed so the two
						// cells are joined. Single brushes always take the else branch.
						bool continueStroke = SelectedBrush.PaintingMode != LevelElement.PaintMode.Single && previousTileIndex.HasValue && tileIndex != previousTileIndex;
						if (continueStroke)
						{
							switch (SelectedBrush.PaintingMode)
							{
							case LevelElement.PaintMode.AllowStrokes:
								LevelEditor.PaintTile(paintTileSystem, SelectedBrush, tileIndex, Toolbox.PaintShape.Square, 1u, previousTileIndex, currentVariation, true);
								break;
							case LevelElement.PaintMode.AllowStrokesWithShapes:
								LevelEditor.PaintTile(paintTileSystem, SelectedBrush, tileIndex, ComponentSingleton<Toolbox>.Instance.BrushShape, ComponentSingleton<Toolbox>.Instance.BrushSize, previousTileIndex, currentVariation, true);
								break;
							}
						}
						else
						{
							TileData tile = paintTileSystem.GetTileOrNull(tileIndex);
							byte orientationMask = ((tile != null) ? tile.orientationMask : (byte)0);
							// Clicking a tile again cycles its variation: with variationIndex 2
							// and 3 variations for its orientation, 3 wraps to 0. An empty cell
							// starts at 0. Stroke frames reuse the value chosen here.
							currentVariation = ((tile != null) ? (tile.variationIndex + 1) : 0);
							int variationCount = SelectedBrush.Brush.CountTileVariations(orientationMask);
							if (currentVariation >= variationCount)
							{
								currentVariation = 0;
							}
							if (SelectedBrush.PaintingMode == LevelElement.PaintMode.AllowStrokesWithShapes)
							{
								LevelEditor.PaintTile(paintTileSystem, SelectedBrush, tileIndex, ComponentSingleton<Toolbox>.Instance.BrushShape, ComponentSingleton<Toolbox>.Instance.BrushSize, null, currentVariation, true);
							}
							else
							{
								LevelEditor.PaintTile(paintTileSystem, SelectedBrush, tileIndex, Toolbox.PaintShape.Square, 1u, null, currentVariation, true);
							}
						}
					}
				}
				// Stored on every frame in bounds. Update clears it again when no button is held.
				previousTileIndex = tileIndex;
				return;
			}
			BrushPreview.Brush = null;
		}

		private bool PaintLine(Ray ray)
		{
			return StartEndAlteration(ray, MouseButton.Left, delegate(TileIndex from, TileIndex to)
			{
				LevelEditor.PaintLine(paintTileSystem, SelectedBrush, from, to, currentVariation);
			});
		}

		private void EraseLine(Ray ray)
		{
			StartEndAlteration(ray, MouseButton.Right, delegate(TileIndex from, TileIndex to)
			{
				LevelEditor.EraseLine(paintTileSystem, SelectedBrush, from, to);
			});
		}

		private bool PaintRectangle(Ray ray)
		{
			return StartEndAlteration(ray, MouseButton.Left, delegate(TileIndex from, TileIndex to)
			{
				LevelEditor.PaintRectangle(paintTileSystem, SelectedBrush, from, to, ComponentSingleton<Toolbox>.Instance.RectFillMode == Toolbox.FillMode.Fill, currentVariation);
			});
		}

		private void EraseRectangle(Ray ray)
		{
			StartEndAlteration(ray, MouseButton.Right, delegate(TileIndex from, TileIndex to)
			{
				LevelEditor.EraseRectangle(paintTileSystem, SelectedBrush, from, to, ComponentSingleton<Toolbox>.Instance.RectFillMode == Toolbox.FillMode.Fill);
			});
		}

		/// <summary>
		/// Shared drag logic for lines and rectangles. The end position follows the cursor. Button
		/// down stores startIndex and the start position. Button up calls alter with the start and
		/// current cells and clears both positions. While MouseHelper reports the mouse as not
		/// usable, a press or release seen by its other check cancels the preview paint.
		/// </summary>
		private bool StartEndAlteration(Ray ray, MouseButton button, Action<TileIndex, TileIndex> alter)
		{
			if (paintTileSystem == null)
			{
				return false;
			}
			UpdateBrushPreview(TileIndex.invalid);
			TileIndex tileIndex = paintTileSystem.ClosestTileIndexFromRay(ray);
			BrushPreview.EndPosition = (Vector2)paintTileSystem.WorldPositionFromTileIndex(tileIndex, true);
			if (MouseHelper.GetMouseButtonDown(button, false, false))
			{
				startIndex = paintTileSystem.ClosestTileIndexFromRay(ray);
				BrushPreview.StartPosition = (Vector2)paintTileSystem.WorldPositionFromTileIndex(startIndex, true);
			}
			else if (MouseHelper.GetMouseButtonUp(button, false, false))
			{
				BrushPreview.EndPosition = (Vector2)paintTileSystem.WorldPositionFromTileIndex(tileIndex, true);
				alter?.Invoke(startIndex, tileIndex);
				BrushPreview.StartPosition = null;
				BrushPreview.EndPosition = null;
			}
			else if (!MouseHelper.IsMouseUseable(false))
			{
				if (MouseHelper.GetMouseButtonDown(button, false, true) || MouseHelper.GetMouseButtonUp(button, false, true))
				{
					BrushPreview.CancelPaint();
				}
			}
			// Returns whether the button is still held, which Update uses to choose between
			// painting and erasing.
			return MouseHelper.GetMouseButton(button, false, false);
		}

		private void EraseBrush(Ray ray)
		{
			if (!mouse.IsPressed || mouse.ButtonPressed != MouseButton.Right)
			{
				return;
			}
			if (paintTileSystem == null)
			{
				return;
			}
			BrushPreview.Brush = null;
			TileIndex tileIndex = paintTileSystem.ClosestTileIndexFromRay(ray);
			UpdateBrushPreview(tileIndex);
			// Single brushes erase one square cell; other brushes use the toolbox shape and size.
			if (SelectedBrush.PaintingMode == LevelElement.PaintMode.Single)
			{
				LevelEditor.EraseTile(paintTileSystem, tileIndex, Toolbox.PaintShape.Square, 1u, previousTileIndex);
			}
			else
			{
				LevelEditor.EraseTile(paintTileSystem, tileIndex, ComponentSingleton<Toolbox>.Instance.BrushShape, ComponentSingleton<Toolbox>.Instance.BrushSize, previousTileIndex);
			}
			previousTileIndex = tileIndex;
		}

		/// <summary>
		/// Layers are tried in dictionary order and the first one with a tile under the ray wins. A
		/// tile carrying TileExtent is one cell of a larger tile, so its parent cell's tile is
		/// used. The brush name maps to a GUID and then to a LevelElement, which is raised with the
		/// layer number. The mode then returns to Brush.
		/// </summary>
		private void SelectBrush(Ray ray)
		{
			if (!mouse.IsPressed || mouse.ButtonPressed != MouseButton.Left)
			{
				return;
			}
			foreach (KeyValuePair<TileSystemLayer.LayerType, TileSystem> layer in LevelEditor.TileSystems)
			{
				TileSystem tileSystem = layer.Value;
				TileIndex tileIndex = tileSystem.ClosestTileIndexFromRay(ray);
				TileData tile = tileSystem.GetTileOrNull(tileIndex);
				if (tile == null || tile.gameObject == null)
				{
					continue;
				}
				TileExtent extent = tile.gameObject.GetComponent<TileExtent>();
				if (extent != null)
				{
					tileIndex = extent.ParentIndex;
					tile = tileSystem.GetTileOrNull(tileIndex);
				}
				string brushGuid = LevelLoaderManager.BrushNameGuids[tile.brush.name];
				events.OnSelectTile.Invoke((int)layer.Key, LevelEditor.Brushes[brushGuid]);
				ComponentSingleton<Toolbox>.Instance.CurrentPaintMode = Toolbox.PaintMode.Brush;
				break;
			}
		}

		private void CheckInputs(LevelElement element)
		{
			if (element == null)
			{
				return;
			}
			// The preview is hidden while either button is held.
			if (MouseHelper.GetMouseButton(MouseButton.Left, false, false) || MouseHelper.GetMouseButton(MouseButton.Right, false, false))
			{
				BrushPreview.Visible = false;
			}
			else
			{
				BrushPreview.Visible = true;
			}
			// For Single brushes the left button counts only on its down frame, so one click
			// paints once, while the right button counts every frame it is held. Other brushes
			// count either held button, with left checked first.
			if (element.PaintingMode == LevelElement.PaintMode.Single)
			{
				if (MouseHelper.GetMouseButton(MouseButton.Right, false, false))
				{
					mouse.IsPressed = true;
					mouse.ButtonPressed = MouseButton.Right;
				}
				else if (MouseHelper.GetMouseButtonDown(MouseButton.Left, false, false))
				{
					mouse.IsPressed = true;
					mouse.ButtonPressed = MouseButton.Left;
				}
				else
				{
					mouse.IsPressed = false;
					previousTileIndex = null;
				}
			}
			else if (MouseHelper.GetMouseButton(MouseButton.Left, false, false))
			{
				mouse.IsPressed = true;
				mouse.ButtonPressed = MouseButton.Left;
			}
			else if (MouseHelper.GetMouseButton(MouseButton.Right, false, false))
			{
				mouse.IsPressed = true;
				mouse.ButtonPressed = MouseButton.Right;
			}
			else
			{
				mouse.IsPressed = false;
				previousTileIndex = null;
			}
		}

		/// <summary>
		/// Without a selected brush the preview shows nothing; otherwise it shows the brush at the
		/// given cell of the paint tile system.
		/// </summary>
		private void UpdateBrushPreview(TileIndex tileIndex)
		{
			if (SelectedBrush != null)
			{
				BrushPreview.Index = tileIndex;
				BrushPreview.TileSystem = paintTileSystem;
				BrushPreview.Brush = SelectedBrush.Brush;
				BrushPreview.Element = SelectedBrush;
			}
			else
			{
				BrushPreview.Brush = null;
			}
		}

		private bool IsInTileSystemBound(Ray ray)
		{
			if (paintTileSystem == null)
			{
				return false;
			}
			// Tests the ray origin's x and y against a rectangle that runs right and down from the
			// tile system's position. For example, at (0,0) with 10 columns, 8 rows and 1-unit
			// cells, x must be in 0..10 and y in -8..0.
			return ray.origin.x >= paintTileSystem.transform.position.x && ray.origin.x <= paintTileSystem.transform.position.x + paintTileSystem.ColumnCount * paintTileSystem.CellSize.x && ray.origin.y <= paintTileSystem.transform.position.y && ray.origin.y >= paintTileSystem.transform.position.y - paintTileSystem.RowCount * paintTileSystem.CellSize.y;
		}
	}
}
