/*
 * Scrolls a tiled sprite by setting a shader speed per renderer through a material property block,
 * and sizes it through resize handles. Start derives the sprite's width in texels so speed is
 * normalized by texture width. OnPaint and Resize convert between sprite dimensions and world
 * bounds using the scale factor.
 */
using UnityEngine;


[SerializeInEditor("Scrolling Decor")]
public class ScrollingDecor : BaseComponent
{
    [SerializeInEditor("Scroll Speed")] 
    public float ScrollSpeed
    {
        get { return scrollSpeed; }
        set
        {
            // Only a changed value is pushed to the renderer.
            if (scrollSpeed != value)
            {
                scrollSpeed = value;
                UpdateScrollSpeed();
            }
        }
    }

    [SerializeField] 
    float scrollSpeed = 10f;
    
    [SerializeField] 
    ResizeHandles handles;
    
    [SerializeField] 
    protected tk2dTiledSprite TiledSprite;
    
    const float GlobalSpeedScale = 512f;

    MaterialPropertyBlock propertyBlock;
    float speedScale;
    [SerializeField]
    float scale = 12f;

    void Start()
    {
        // x of the second untrimmed bounds entry divided by the texel width gives the sprite width
        // in texels, for example 256.
        Vector3 texSize = TiledSprite.CurrentSprite.untrimmedBoundsData[1];
        speedScale = texSize.x / TiledSprite.CurrentSprite.texelSize.x;
        this.UpdateScrollSpeed();
    }

    void UpdateScrollSpeed()
    {
        // The renderer's existing block is read first, so other per-renderer properties are kept
        // while _Speed is replaced. Example: speed 10 with width 256 gives 10 / 256 × 512 = 20.
        this.propertyBlock = new MaterialPropertyBlock();
        this.TiledSprite.CachedRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat("_Speed", (scrollSpeed / speedScale) * GlobalSpeedScale);
        this.TiledSprite.CachedRenderer.SetPropertyBlock(propertyBlock);
    }
    
    // paint action
    void OnPaint()
    {
        handles.ClampMethod = ResizeHandles.ClampType.Absolute;
        
        Bounds normal = handles.Bounds;
        // Dimensions are divided by scale to get world size. Example: 240×120 with scale 12 gives
        // extents 10×5.
        normal.extents = new Vector3(TiledSprite.dimensions.x / (scale * 2), TiledSprite.dimensions.y / (scale * 2), 0);
        normal.center = transform.position;
        
        Bounds min = handles.MinBounds;
        // The minimum size is 1 unit wide at the full current height.
        min.extents = new Vector3(0.5f, normal.extents.y, 0);
        min.center = transform.position;
        
        handles.Bounds = normal;
        handles.MinBounds = min;
    }

    // on resize
    public void Resize(Bounds bounds)
    {
        // Inverse of OnPaint: 20×10 world bounds give 240×120 dimensions. The MeshCollider is
        // replaced so that a new one is built for the resized sprite.
        TiledSprite.dimensions = new Vector2((bounds.max.x - bounds.min.x) * scale, (bounds.max.y - bounds.min.y) * scale);
        transform.position = bounds.center;
        DestroyImmediate(TiledSprite.gameObject.GetComponent<MeshCollider>());
        TiledSprite.gameObject.AddComponent<MeshCollider>();
    }

}
