/*
 * Holds the one active painting target, either a decor system or a tile system. Selecting one
 * clears the other and both cached layer components. The layer properties fetch the layer
 * component from the active target on first read and reuse it until the next selection.
 */
using Rotorz.Tile;


public class LevelSystem
{
    public DecorSystem DecorSystem { get; private set; }
    public TileSystem TileSystem { get; private set; }

    DecorSystemLayer cachedDecorsLayer = null;
    TileSystemLayer cachedTilesLayer = null;

    /// <summary>
    /// Only valid while a decor system is selected; with a tile system selected, DecorSystem is
    /// null.
    /// </summary>
    public DecorSystemLayer.LayerType DecorLayer
    {
        get 
        { 
            if (this.cachedDecorsLayer == null)
            {
                this.cachedDecorsLayer = this.DecorSystem.GetComponent<DecorSystemLayer>();
            }
            
            return this.cachedDecorsLayer.DecorLayer; 
        }
    }

    /// <summary>
    /// Only valid while a tile system is selected.
    /// </summary>
    public TileSystemLayer.LayerType TileLayer
    { 
        get
        {
            if (this.cachedTilesLayer == null)
            {
                this.cachedTilesLayer = this.TileSystem.GetComponent<TileSystemLayer>();
            }
            
            return this.cachedTilesLayer.Layer; 
        }
    }

    
    public void SelectDecorSystem(DecorSystem decors)
    {
        this.cachedDecorsLayer = null;
        this.cachedTilesLayer = null;
        this.DecorSystem = decors;
        this.TileSystem = null;
    }
    
    public void SelectTileSystem(TileSystem tiles)
    {
        this.cachedDecorsLayer = null;
        this.cachedTilesLayer = null;
        this.TileSystem = tiles;
        this.DecorSystem = null;
    }
    
    public bool IsDecorSystem()
    {
        return this.DecorSystem != null;
    }   
    
    public bool IsTileSystem()
    {
        return this.TileSystem != null;
    }
}
