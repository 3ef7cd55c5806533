/*
 * A one-way platform built on a PlatformEffector2D and turned to block from one of four sides. The
 * Type setter sets the sprite colour and the layers the effector acts on, using per-type
 * dictionaries. Start waits for the first frame to end, then applies orientation by choosing the
 * layer, direction and rotation, and for sideways walls it also swaps the collider's size.
 * BlockLayer tells callers whether a layer is in the current type's mask.
 */
using UnityEngine;
using System.Collections;

[SerializeInEditor("One Way Collider")]
public class OneWayCollider : BaseComponent
{
    /// <summary>
    /// Only an up-facing collider goes on walkableLayer; every other orientation uses defaultLayer.
    /// </summary>
    private static int walkableLayer = Layer.StairsTop.ToLayer();
    private static int defaultLayer = Layer.OneWay.ToLayer();

    [SerializeField]
    private WallType type;

    [SerializeInEditor("Block From")]
    private Orientation orientation = Orientation.Up;

    [SerializeField]
    private PlatformEffector2D effector;

    [SerializeField]
    private BoxCollider2D collider;

    [SerializeField]
    private tk2dTiledSprite sprite;

    private Vector2 direction;

    [SerializeField]
    private float spriteDensity = 100f;

    [SerializeField]
    private TypeColorDictionary colors;

    [SerializeField]
    private TypeLayerDictionary layers;

    #region Properties
    [SerializeInEditor("Type")]
    private WallType Type
    {
        get { return type; }

        set
        {
            type = value;
            sprite.color = colors[type];
            // The mask is cast to int because colliderMask takes the raw layer bitmask.
            effector.colliderMask = (int)layers[type];
        }
    }

    public Vector2 Direction { get { return direction; } }
    #endregion

    private IEnumerator Start()
    {
        // Orientation is read only after this wait, so a value assigned earlier in the first frame
        // is the one applied.
        yield return Wait.ForEndOfFrame;

        switch(orientation)
        {
            // Left and Right pair a quarter-turn rotation with a swap of the collider's width and
            // height, e.g. size (4, 0.5) becomes (0.5, 4); Up and Down keep the size.
            case Orientation.Left:

                // Layer modification                
                effector.gameObject.layer = defaultLayer;

                // Direction
                direction = Vector2.left;

                // Rotation
                effector.transform.localEulerAngles = new Vector3(0, 0, 90);

                // Collider Height & Width inverse
                collider.size = new Vector2(collider.size.y, collider.size.x);

                break;

            case Orientation.Right:

                // Layer modification
                effector.gameObject.layer = defaultLayer;

                // Direction
                direction = Vector2.right;

                // Rotation
                effector.transform.localEulerAngles = new Vector3(0, 0, -90);

                // Collider Height & Width inverse
                collider.size = new Vector2(collider.size.y, collider.size.x);

                break;

            case Orientation.Up:

                // Layer modification
                effector.gameObject.layer = walkableLayer;

                // Direction
                direction = Vector2.up;

                // Rotation
                effector.transform.localEulerAngles = new Vector3(0, 0, 0);

                break;

            case Orientation.Down:

                // Layer modification
                effector.gameObject.layer = defaultLayer;

                // Direction
                direction = Vector2.down;

                // Rotation
                effector.transform.localEulerAngles = new Vector3(0, 0, 180);

                break; 
        }
    }

#region IResizeHandler
    public void Resize(Parameters param = null)
    {
        if (param != null && param.ContainsKey("bounds"))
        {
            var bounds = param.GetValue<Bounds>("bounds");
            // Sprite size is the bounds size times spriteDensity, at least 1 on each axis; a width
            // of 0.004 with density 100 gives 0.4, which is raised to 1.
            var minSpriteDimension = new Vector2(1, 1);

            // Sprite    
            sprite.dimensions = Vector2.Max(new Vector2((bounds.max.x - bounds.min.x) * spriteDensity, (bounds.max.y - bounds.min.y) * spriteDensity), minSpriteDimension);
        }
    }
#endregion

    #region Public methods
    /// <summary>
    /// Checks the layer against the same per-type mask that the Type setter hands to the effector.
    /// </summary>
    public bool BlockLayer(int layer)
    {
        var wall = layers[type];

        if(wall.ContainsLayer(layer))
        {
            // Player can't go through
            return true;
        }

        return false;
    }
    #endregion
}
