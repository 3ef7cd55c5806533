// Stand-in for 2D Toolkit: tk2dBaseSprite, a sprite showing one definition of a sprite collection (state only; nothing is drawn).
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] private tk2dSpriteCollectionData collection;
    [SerializeField] private int _spriteId;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private int sortingOrder;
    [SerializeField] private Vector2 _dimensions = new Vector2(50f, 50f);

    private Renderer cachedRenderer;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
        set { collection = value; }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set { _spriteId = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }

    public int SortingOrder
    {
        get { return CachedRenderer.sortingOrder; }
        set
        {
            sortingOrder = value;
            CachedRenderer.sortingOrder = value;
        }
    }

    public Renderer CachedRenderer
    {
        get
        {
            if (cachedRenderer == null)
            {
                cachedRenderer = GetComponent<Renderer>();
                if (cachedRenderer == null)
                {
                    cachedRenderer = gameObject.AddComponent<MeshRenderer>();
                }
            }
            return cachedRenderer;
        }
    }

    public tk2dSpriteDefinition CurrentSprite
    {
        get
        {
            if (collection == null || !collection.IsValidSpriteId(_spriteId))
            {
                return null;
            }
            return collection.spriteDefinitions[_spriteId];
        }
    }

    /// <summary>
    /// Only the stored id changes here, whereas 2D Toolkit also rebuilds the sprite when it
    /// changes.
    /// </summary>
    public bool SetSprite(string spriteName)
    {
        if (collection == null)
        {
            return false;
        }
        int id = collection.GetSpriteIdByName(spriteName);
        if (id < 0)
        {
            return false;
        }
        _spriteId = id;
        return true;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        _spriteId = newSpriteId;
    }

    /// <summary>
    /// Empty in this stub, so nothing is drawn after SetSprite or ForceBuild. In 2D Toolkit, Build
    /// rebuilds the sprite's mesh from the current definition.
    /// </summary>
    public virtual void Build()
    {
    }

    public void ForceBuild()
    {
        Build();
    }
}
