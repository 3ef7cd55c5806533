// Stand-in for Rotorz Tile System: Tileset, the atlas a tileset brush paints from.
using UnityEngine;

namespace Rotorz.Tile
{
    public class Tileset : ScriptableObject
    {
        public Material AtlasMaterial;
    }
}
