// Stand-in for 2D Toolkit: tk2dBaseSprite, a sprite showing one definition of a sprite collection (state only; nothing is drawn).
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] private tk2dSpriteCollectionData collection;
    [SerializeField] private int _spriteId;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Vector3 _scale = Vector3.one;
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

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }

    public bool FlipX
    {
        get { return _scale.x < 0f; }
        set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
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

    public void SetSprite(int newSpriteId)
    {
        _spriteId = newSpriteId;
    }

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

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        collection = newCollection;
        return SetSprite(spriteName);
    }

    public virtual void Build()
    {
    }

    public void ForceBuild()
    {
        Build();
    }
}
