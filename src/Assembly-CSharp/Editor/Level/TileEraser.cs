/*
 * Erases the tile at Index from Tiles when destroyed or despawned, unless CanExecute is false, the
 * application is closing or Tiles is unset.
 */
using UnityEngine;

public class TileEraser : BaseComponent
{
    public Rotorz.Tile.TileSystem Tiles;
    public Rotorz.Tile.TileIndex Index;

    private void OnDespawned()
    {
        OnDestroy();
    }

    private void OnDestroy()
    {
        if (!CanExecute || ApplicationClosing || Tiles == null)
        {
            return;
        }

        Tiles.EraseTile(Index);
    }
}
