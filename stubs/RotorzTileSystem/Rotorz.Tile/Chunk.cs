// Stand-in for Rotorz Tile System: Chunk, a block of cells of a tile system (its procedural mesh is not built here).
using UnityEngine;

namespace Rotorz.Tile
{
    public class Chunk
    {
        public int firstRow;
        public int firstColumn;
        public GameObject ProceduralMesh;
    }
}
