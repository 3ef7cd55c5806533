// Stand-in for Rotorz Tile System: TileSystem, a grid of tiles laid out from the component's transform (rows go down, columns go right).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rotorz.Tile
{
    public class TileSystem : MonoBehaviour
    {
        [SerializeField] private int rowCount;
        [SerializeField] private int columnCount;
        [SerializeField] private int chunkWidth = 30;
        [SerializeField] private int chunkHeight = 30;
        [SerializeField] private Vector3 cellSize = Vector3.one;

        private TileData[,] tiles = new TileData[0, 0];
        private Chunk[] chunks = new Chunk[0];
        private int bulkEditDepth;
        private readonly HashSet<TileIndex> pendingRefresh = new HashSet<TileIndex>(TileIndex.EqualityComparer);

        public int RowCount
        {
            get { return rowCount; }
        }

        public int ColumnCount
        {
            get { return columnCount; }
        }

        public int ChunkWidth
        {
            get { return chunkWidth; }
        }

        public int ChunkHeight
        {
            get { return chunkHeight; }
        }

        public Vector3 CellSize
        {
            get { return cellSize; }
        }

        public Chunk[] Chunks
        {
            get { return chunks; }
        }

        public Plane Plane
        {
            get { return new Plane(-transform.forward, transform.position); }
        }

        public bool BulkEditMode
        {
            get { return bulkEditDepth > 0; }
        }

        public void CreateSystem(float cellWidth, float cellHeight, float cellDepth, int rows, int columns, int chunkWidth, int chunkHeight)
        {
            EraseAllTiles();
            cellSize = new Vector3(cellWidth, cellHeight, cellDepth);
            rowCount = Math.Max(rows, 0);
            columnCount = Math.Max(columns, 0);
            this.chunkWidth = Math.Max(chunkWidth, 1);
            this.chunkHeight = Math.Max(chunkHeight, 1);
            tiles = new TileData[rowCount, columnCount];

            int chunkRows = (rowCount + this.chunkHeight - 1) / this.chunkHeight;
            int chunkColumns = (columnCount + this.chunkWidth - 1) / this.chunkWidth;
            chunks = new Chunk[chunkRows * chunkColumns];
            for (int r = 0; r < chunkRows; r++)
            {
                for (int c = 0; c < chunkColumns; c++)
                {
                    chunks[r * chunkColumns + c] = new Chunk { firstRow = r * this.chunkHeight, firstColumn = c * this.chunkWidth };
                }
            }
        }

        public bool InBounds(TileIndex index)
        {
            return InBounds(index.row, index.column);
        }

        public bool InBounds(int row, int column)
        {
            return row >= 0 && row < rowCount && column >= 0 && column < columnCount;
        }

        public TileData GetTileOrNull(TileIndex index)
        {
            return GetTileOrNull(index.row, index.column);
        }

        public TileData GetTileOrNull(int row, int column)
        {
            if (!InBounds(row, column) || row >= tiles.GetLength(0) || column >= tiles.GetLength(1))
            {
                return null;
            }
            return tiles[row, column];
        }

        public void SetTile(TileIndex index, TileData tile)
        {
            if (InBounds(index))
            {
                EnsureGrid();
                tiles[index.row, index.column] = tile;
            }
        }

        private void EnsureGrid()
        {
            if (tiles.GetLength(0) != rowCount || tiles.GetLength(1) != columnCount)
            {
                var resized = new TileData[rowCount, columnCount];
                for (int row = 0; row < Math.Min(rowCount, tiles.GetLength(0)); row++)
                {
                    for (int column = 0; column < Math.Min(columnCount, tiles.GetLength(1)); column++)
                    {
                        resized[row, column] = tiles[row, column];
                    }
                }
                tiles = resized;
            }
        }

        public void EraseTile(TileIndex index)
        {
            EraseTile(index.row, index.column);
        }

        public void EraseTile(int row, int column)
        {
            TileData tile = GetTileOrNull(row, column);
            if (tile == null)
            {
                return;
            }
            tiles[row, column] = null;
            if (tile.gameObject != null)
            {
                DefaultRuntimeObjectFactory.Current.DestroyObject(tile.gameObject, new ObjectFactoryContext { Tile = tile });
                tile.gameObject = null;
            }
        }

        public void EraseAllTiles()
        {
            for (int row = 0; row < tiles.GetLength(0); row++)
            {
                for (int column = 0; column < tiles.GetLength(1); column++)
                {
                    EraseTile(row, column);
                }
            }
        }

        public void BeginBulkEdit()
        {
            bulkEditDepth++;
        }

        public void EndBulkEdit()
        {
            if (bulkEditDepth == 0)
            {
                return;
            }
            bulkEditDepth--;
            if (bulkEditDepth == 0 && pendingRefresh.Count > 0)
            {
                var indices = new List<TileIndex>(pendingRefresh);
                pendingRefresh.Clear();
                foreach (TileIndex index in indices)
                {
                    RefreshTile(index);
                }
            }
        }

        public void RefreshTile(TileIndex index)
        {
            if (BulkEditMode)
            {
                pendingRefresh.Add(index);
                return;
            }
            TileData tile = GetTileOrNull(index);
            if (tile != null && tile.brush != null)
            {
                tile.brush.Refresh(this, index, tile);
            }
        }

        public void RefreshSurroundingTiles(TileIndex index)
        {
            RefreshSurroundingTiles(index.row, index.column);
        }

        public void RefreshSurroundingTiles(int row, int column)
        {
            for (int r = row - 1; r <= row + 1; r++)
            {
                for (int c = column - 1; c <= column + 1; c++)
                {
                    if ((r != row || c != column) && InBounds(r, c))
                    {
                        RefreshTile(new TileIndex(r, c));
                    }
                }
            }
        }

        public Vector3 LocalPositionFromTileIndex(TileIndex index, bool cellCenter = false)
        {
            var local = new Vector3(index.column * cellSize.x, -index.row * cellSize.y, 0f);
            if (cellCenter)
            {
                local.x += cellSize.x * 0.5f;
                local.y -= cellSize.y * 0.5f;
            }
            return local;
        }

        public Vector3 WorldPositionFromTileIndex(TileIndex index, bool cellCenter = false)
        {
            return transform.TransformPoint(LocalPositionFromTileIndex(index, cellCenter));
        }

        public Vector3 WorldPositionFromTileIndex(int row, int column, bool cellCenter = false)
        {
            return WorldPositionFromTileIndex(new TileIndex(row, column), cellCenter);
        }

        private TileIndex ClosestTileIndexFromLocal(Vector3 local)
        {
            int row = Mathf.FloorToInt(-local.y / cellSize.y);
            int column = Mathf.FloorToInt(local.x / cellSize.x);
            return new TileIndex(Mathf.Clamp(row, 0, Math.Max(rowCount - 1, 0)), Mathf.Clamp(column, 0, Math.Max(columnCount - 1, 0)));
        }

        public TileIndex ClosestTileIndexFromWorld(Vector3 world)
        {
            return ClosestTileIndexFromLocal(transform.InverseTransformPoint(world));
        }

        public TileIndex ClosestTileIndexFromRay(Ray ray)
        {
            float distance;
            Vector3 point = Plane.Raycast(ray, out distance) ? ray.GetPoint(distance) : ray.origin;
            return ClosestTileIndexFromWorld(point);
        }

        public bool TileTrace(int fromRow, int fromColumn, int toRow, int toColumn, ref TileTraceHit hit, Func<TileData, bool> predicate)
        {
            var line = new List<TileIndex>();
            PaintingUtility.GetLineIndices(line, new TileIndex(fromRow, fromColumn), new TileIndex(toRow, toColumn));
            foreach (TileIndex index in line)
            {
                if (index.row == fromRow && index.column == fromColumn)
                {
                    continue;
                }
                TileData tile = GetTileOrNull(index);
                if (tile != null && (predicate == null || predicate(tile)))
                {
                    hit.row = index.row;
                    hit.column = index.column;
                    hit.tile = tile;
                    return true;
                }
            }
            return false;
        }
    }
}
