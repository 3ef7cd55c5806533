// Stand-in for Rotorz Tile System: TileIndex, the row and column of a cell in a tile system.
using System;
using System.Collections.Generic;

namespace Rotorz.Tile
{
    [Serializable]
    public struct TileIndex : IEquatable<TileIndex>
    {
        public static readonly TileIndex zero = new TileIndex(0, 0);
        public static readonly TileIndex invalid = new TileIndex(-1, -1);
        public static readonly IEqualityComparer<TileIndex> EqualityComparer = new IndexComparer();

        public int row;
        public int column;

        public TileIndex(int row, int column)
        {
            this.row = row;
            this.column = column;
        }

        public bool Equals(TileIndex other)
        {
            return row == other.row && column == other.column;
        }

        public override bool Equals(object obj)
        {
            return obj is TileIndex && Equals((TileIndex)obj);
        }

        public override int GetHashCode()
        {
            return (row * 397) ^ column;
        }

        public override string ToString()
        {
            return "(" + row + ", " + column + ")";
        }

        public static bool operator ==(TileIndex a, TileIndex b)
        {
            return a.row == b.row && a.column == b.column;
        }

        public static bool operator !=(TileIndex a, TileIndex b)
        {
            return !(a == b);
        }

        private sealed class IndexComparer : IEqualityComparer<TileIndex>
        {
            public bool Equals(TileIndex a, TileIndex b)
            {
                return a.row == b.row && a.column == b.column;
            }

            public int GetHashCode(TileIndex index)
            {
                return index.GetHashCode();
            }
        }
    }
}
