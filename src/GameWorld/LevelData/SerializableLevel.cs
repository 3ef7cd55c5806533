/*
 * Converts tile maps to and from plain data for saving. The SerializableTileSystem constructor
 * walks every row and column and stores each non-empty tile as a SerializableTileData. That record
 * holds the tile's index, its variation, its brush GUID and, when the tile has an attached object,
 * that object's serialized state. On load, InitTileSystem must run first to bind the target
 * TileSystem and its layer. SetTileSystemData then repaints each tile with the brush found by
 * GUID. SetTileData afterwards reapplies stored object values to a painted tile.
 */
using System.Collections.Generic;
using Rotorz.Tile;
using SOLVAZO.LevelEditor;
using UnityEngine;

public class SerializableTileData
{
    public TileIndex Index;
    public byte Variation;
    public string Guid;

    public SerializableGameObject ObjectData;

    public SerializableTileData()
    {
    }

    public SerializableTileData(TileData tile, int row, int column, byte variation) : this(tile, new TileIndex(row,column), variation)
    {
    }

    public SerializableTileData(TileData tile, TileIndex index, byte variation)
    {
        // Guid stays null when the tile has no brush or its brush name is not in BrushNameGuids.
        // Such tiles are still saved, but they carry no object data and are skipped on load.
        if (tile != null && tile.brush != null && LevelLoaderManager.BrushNameGuids.ContainsKey(tile.brush.name))
        {
            Guid = LevelLoaderManager.BrushNameGuids[tile.brush.name];

            if (tile.HasGameObject)
            {
                GameObject go = tile.GetGameObject();

                if (go != null)
                {
                    ObjectData = new SerializableGameObject(go, true);
                }
            }
        }

        Index = index;
        Variation = variation;
    }

    public void SetTileData(LevelLoaderManager levelManager, TileSystem system, LevelElement element, TileIndex index)
    {
        // Looks up the tile at the saved Index and returns without changes if no tile exists
        // there.
        TileData tile = system.GetTileOrNull(Index);

        if (tile == null)
        {
            return;
        }

        // do the object data only if has object
        if (tile.HasGameObject)
        {
            GameObject go = tile.GetGameObject();

            levelManager.SetBrushObjectData(go, system, element, index, tile, false);

            if (ObjectData != null)
            {
                // Runs after SetBrushObjectData, so the saved values are written last.
                ObjectData.SetGameObjectValues(go, true);
            }
        }
    }
}

public class SerializableTileSystem : SerializableLayer
{
    public int Columns;
    public int Rows;
    public int ChunkWidth;
    public int ChunkHeight;
    public Vector3 TileSize;
    public List<SerializableTileData> Tiles;

    /// <summary>
    /// Runtime-only references filled by InitTileSystem and excluded from Newtonsoft JSON output.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    private TileSystemLayer.LayerType layer;
    
    [Newtonsoft.Json.JsonIgnore]
    private TileSystem tileSystem;

    public SerializableTileSystem()
    {
    }

    public SerializableTileSystem(TileSystem tileSystem)
    {
        Name = tileSystem.name;
        Position = tileSystem.transform.position;
        Columns = tileSystem.ColumnCount;
        Rows = tileSystem.RowCount;
        // Chunk sizes are capped at 100; for example, a chunk width of 128 is saved as 100.
        ChunkWidth = Mathf.Min(tileSystem.ChunkWidth, 100);
        ChunkHeight = Mathf.Min(tileSystem.ChunkHeight, 100);
        TileSize = tileSystem.CellSize;

        Tiles = new List<SerializableTileData> ();

        // i is the row and j the column, matching the (row, column) constructor. Missing or empty
        // cells produce no entry.
        for (int i = 0; i < Rows; i++)
        {
            for (int j = 0; j < Columns; j++)
            {
                var tile = tileSystem.GetTileOrNull(i, j);

                if (tile != null && !tile.Empty)
                {
                    Tiles.Add(new SerializableTileData(tile, i, j, tile.variationIndex));
                }
            }
        }
    }

    public TileSystem TileSystem
    {
        get { return tileSystem; }
    }

    public void InitTileSystem(TileSystem ts)
    {
        ts.name = Name;

        layer = ts.GetComponent<TileSystemLayer>().Layer;
        tileSystem = ts;
    }

    public void SetTileSystemData(LevelLoaderManager levelLoader)
    {
        foreach (var tileData in Tiles)
        {
            if (tileData.Guid == null)
            {
                continue;
            }

            if (levelLoader.Brushes.ContainsKey(tileData.Guid))
            {
                var element = levelLoader.Brushes[tileData.Guid];

                // A brush that has a replacement is painted as its replacement.
                if (element.ReplaceBy != null)
                {
                    element = element.ReplaceBy;
                }

                TileSystem targetSystem = TileSystem;

                // A cached system for this element wins. Otherwise, if the element can't paint on
                // this layer and BitMask.HasMultipleValues reports false for AllowedTileSystems,
                // the system stored under that value is used and cached. In every other case the
                // bound TileSystem is used.
                if (LevelLoaderManager.ElementsSystemCache.ContainsKey(element))
                {
                    targetSystem = LevelLoaderManager.ElementsSystemCache[element];
                }
                else if (!element.IsPaintable(layer) && !BitMask.HasMultipleValues((int) element.AllowedTileSystems))
                {
                    targetSystem = levelLoader.TileSystems[element.AllowedTileSystems];
                    // The cache lives on LevelLoaderManager, so later tiles of the same element
                    // skip this check.
                    LevelLoaderManager.ElementsSystemCache[element] = targetSystem;
                }

                levelLoader.PaintSingleTile(targetSystem, element, tileData.Index, tileData.Variation);
            }
            else
            {
                Debug.LogError($"SerializableTileSystem: Cannot find brush with id: {tileData.Guid}");
            }
        }
    }
}
