// Stand-in for Rotorz Tile System: PaintingUtility, painting single tiles, lines, rectangles and shaped strokes through a brush.
using System;
using System.Collections.Generic;

namespace Rotorz.Tile
{
    public static class PaintingUtility
    {
        private static readonly System.Random random = new System.Random();

        public static event Action<TilePaintedEventArgs> TilePainted;

        internal static void RaiseTilePainted(TilePaintedEventArgs args)
        {
            Action<TilePaintedEventArgs> handler = TilePainted;
            if (handler != null)
            {
                handler(args);
            }
        }

        public static TileData Paint(TileSystem system, TileIndex index, PaintingArgs args)
        {
            if (system == null || args == null || args.brush == null || !system.InBounds(index))
            {
                return null;
            }
            if (args.paintAroundExistingTiles && system.GetTileOrNull(index) != null)
            {
                return null;
            }
            if (args.fillRatePercentage < 100 && random.Next(100) >= args.fillRatePercentage)
            {
                return null;
            }
            return args.brush.Paint(system, index, args.variation);
        }

        public static void PaintLine(TileSystem system, TileIndex from, TileIndex to, PaintingArgs args)
        {
            var indices = new List<TileIndex>();
            GetLineIndices(indices, from, to);
            PaintAll(system, indices, args);
        }

        public static void PaintRectangle(TileSystem system, TileIndex from, TileIndex to, bool fill, PaintingArgs args)
        {
            int minRow = Math.Max(Math.Min(from.row, to.row), 0);
            int maxRow = Math.Min(Math.Max(from.row, to.row), system.RowCount - 1);
            int minColumn = Math.Max(Math.Min(from.column, to.column), 0);
            int maxColumn = Math.Min(Math.Max(from.column, to.column), system.ColumnCount - 1);

            var indices = new List<TileIndex>();
            for (int row = minRow; row <= maxRow; row++)
            {
                for (int column = minColumn; column <= maxColumn; column++)
                {
                    if (fill || row == minRow || row == maxRow || column == minColumn || column == maxColumn)
                    {
                        indices.Add(new TileIndex(row, column));
                    }
                }
            }
            PaintAll(system, indices, args);
        }

        public static void StrokeLineWithSquare(TileSystem system, TileIndex from, TileIndex to, int size, PaintingArgs args)
        {
            StrokeLine(system, from, to, size, args, false);
        }

        public static void StrokeLineWithCircle(TileSystem system, TileIndex from, TileIndex to, int radius, PaintingArgs args)
        {
            StrokeLine(system, from, to, radius, args, true);
        }

        public static void GetLineIndices(IList<TileIndex> indices, TileIndex from, TileIndex to)
        {
            indices.Clear();
            int row = from.row;
            int column = from.column;
            int dRow = Math.Abs(to.row - from.row);
            int dColumn = Math.Abs(to.column - from.column);
            int stepRow = from.row < to.row ? 1 : -1;
            int stepColumn = from.column < to.column ? 1 : -1;
            int error = dColumn - dRow;

            while (true)
            {
                indices.Add(new TileIndex(row, column));
                if (row == to.row && column == to.column)
                {
                    break;
                }
                int twice = 2 * error;
                if (twice > -dRow)
                {
                    error -= dRow;
                    column += stepColumn;
                }
                if (twice < dColumn)
                {
                    error += dColumn;
                    row += stepRow;
                }
            }
        }

        public static void GetSquareIndices(IList<TileIndex> indices, TileIndex center, int size)
        {
            indices.Clear();
            size = Math.Max(size, 1);
            int first = (size - 1) / 2;
            for (int row = center.row - first; row < center.row - first + size; row++)
            {
                for (int column = center.column - first; column < center.column - first + size; column++)
                {
                    indices.Add(new TileIndex(row, column));
                }
            }
        }

        public static void GetCircleIndices(IList<TileIndex> indices, TileIndex center, int radius)
        {
            indices.Clear();
            radius = Math.Max(radius, 1);
            int limit = radius * radius;
            for (int dRow = -radius; dRow <= radius; dRow++)
            {
                for (int dColumn = -radius; dColumn <= radius; dColumn++)
                {
                    if (dRow * dRow + dColumn * dColumn < limit)
                    {
                        indices.Add(new TileIndex(center.row + dRow, center.column + dColumn));
                    }
                }
            }
        }

        private static void StrokeLine(TileSystem system, TileIndex from, TileIndex to, int size, PaintingArgs args, bool circle)
        {
            var line = new List<TileIndex>();
            GetLineIndices(line, from, to);

            var seen = new HashSet<TileIndex>(TileIndex.EqualityComparer);
            var indices = new List<TileIndex>();
            var shape = new List<TileIndex>();
            foreach (TileIndex point in line)
            {
                if (circle)
                {
                    GetCircleIndices(shape, point, size);
                }
                else
                {
                    GetSquareIndices(shape, point, size);
                }
                foreach (TileIndex index in shape)
                {
                    if (seen.Add(index))
                    {
                        indices.Add(index);
                    }
                }
            }
            PaintAll(system, indices, args);
        }

        private static void PaintAll(TileSystem system, List<TileIndex> indices, PaintingArgs args)
        {
            if (system == null)
            {
                return;
            }
            system.BeginBulkEdit();
            try
            {
                foreach (TileIndex index in indices)
                {
                    Paint(system, index, args);
                }
            }
            finally
            {
                system.EndBulkEdit();
            }
        }
    }
}
