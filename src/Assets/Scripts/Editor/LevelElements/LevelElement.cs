using System;
using System.Collections.Generic;
using Rotorz.Tile;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
///   A level element defines either a decoration or a tile.
/// </summary>
public class LevelElement : AssetElement
{
    /// <summary>
    ///   Title of the level element. Override for the title in menu.
    /// </summary>
    [SerializeField]
    private string title;

    /// <summary>
    /// When no title is set, the getter writes the asset name into the field. The fallback is
    /// stored from then on, so renaming the asset later does not change the title.
    /// </summary>
    public string Title
    {
        get { return this.title = this.title.IsNullOrEmpty() ? this.title = this.name : this.title; }
        // Null or empty values are ignored. This setter can never clear the title back to the name
        // fallback.
        set { if (!value.IsNullOrEmpty()) this.title = value; }
    }
    
    /// <summary>
    ///   The element defined can be either on the background layer or on the foreground layer.
    /// </summary>
    public enum Type { Brush, Decor }

    /// <summary>
    ///   Is it a static/animated prefab or a custom one.
    /// </summary>
    public enum DecorStyle { Static, Animated, Custom }
    
    /// <summary>
    /// Tile painting mode. It's a tile so usually only the first is used.
    /// </summary>
    public enum PaintMode { OneByOne, AllowStrokes, AllowStrokesWithShapes, Single = OneByOne, Brush = OneByOne }

    /// <summary>
    ///   The level element type (brush = tile).
    /// </summary>
    [SerializeField]
    private Type type = Type.Brush;
    public Type ElementType { get { return this.type; } set { this.type = value; } }

    /// <summary>
    ///   The level element tags.
    /// </summary>
    [SerializeField, BitMask(typeof(Tag))]
    private Tag tags;
    public Tag Tags { get { return this.tags; } }
    
    /// <summary>
    ///   Is this level element usable in the current version ?
    /// </summary>
    [SerializeField]
    private bool useable = true;    
    public bool Useable { get { return this.useable; } }

    /// <summary>
    ///   Is this level element dev only?
    /// </summary>
    [SerializeField]
    private bool devOnly;             // true if only present in dev mode                                        
    public bool DevOnly { get { return this.devOnly; } }
    
    /// <summary>
    ///   The element to use a replacement.
    /// </summary>
    [SerializeField]
    private LevelElement replaceBy;
    public LevelElement ReplaceBy { get { return this.replaceBy; } }
    
    /// <summary>
    ///   Override the sorting layer ((non-)paintable level element)
    /// </summary>
    public bool OverrideSortingLayer;
    
    /// <summary>
    ///   The sorting layer to apply (such as background + 2).
    /// </summary>
    [SortingLayer]
    public string SortingLayer;
    
    /// <summary>
    ///   The custom asset to use (Only if the decor type is Custom)
    /// </summary>
    public CustomAssetObject CustomAsset;

    /// <summary>
    ///   Tell how to select the paintable object when creating a decor.
    /// </summary>
    public DecorStyle DecorType;

    /// <summary>
    ///   The prefab to instanciate.
    /// </summary>
    public GameObject DecorPrefab;
    
    /// <summary>
    ///   Tell in which decor system the level element should appear.
    /// </summary>
    [BitMask(typeof(DecorSystemLayer.LayerType))]
    public DecorSystemLayer.LayerType AllowedDecorSystems;

    /// <summary>
    ///   The sprite collection used for a brush or decor.
    /// </summary>
    public tk2dSpriteCollectionData SpriteCollection;

    /// <summary>
    ///   The sprite index in the sprite collection to display.
    /// </summary>
    public int SpriteIndex;

    /// <summary>
    ///   The sprite name in the sprite collection.
    /// </summary>
    public string SpriteName;
    
    /// <summary>
    /// The animation library.
    /// </summary>
    public tk2dSpriteAnimation AnimationLibrary;
    
    /// <summary>
    /// The animation clip ID.
    /// </summary>
    public int AnimClipId;
    
    public tk2dSpriteDefinition SpriteDefinition;
    public List<AttachPoint> AttachPoints;

    /// <summary>
    ///   Adds an identifier for saving.
    /// </summary>
    public bool AddIdentifier;

    /// <summary>
    ///   How does the brush react to painting?
    /// </summary>
    public PaintMode PaintingMode = PaintMode.OneByOne;

    /// <summary>
    /// If we're dealing with a brush, this is the one we'll paint.
    /// Other parameters will be ignored.
    /// </summary>
    public Brush Brush;
    /// <summary>
    /// Shared by every level element and loaded once from Resources in OnEnable.
    /// </summary>
    public static Brush ExtentBrush;
    public static GameObject EditorPreview;

    public Vector2 Pivot;
    public Vector2 Size = Vector2.one;
    
    /// <summary>
    ///   Tell in which tile system the level element should appear.
    /// </summary>
    [BitMask(typeof(TileSystemLayer.LayerType))]
    public TileSystemLayer.LayerType AllowedTileSystems;

    /// <summary>
    ///   Tell if the level element has connections with other level element (eg. a ladder has two joints : on the top and on the bottom).
    /// </summary>
    public bool LinkElement;

    /// <summary>
    /// If the level element is linked, specifies the linked level element.
    /// </summary>
    public LinkedElement LinkedElement;

    /// <summary>
    ///   Does the brush cast shadows.
    /// </summary>
    public bool CastShadows = true;
    
    /// <summary>
    ///   Does the brush receive shadows.
    /// </summary>
    public bool ReceiveShadows = true;
    
    public Sprite Preview;
 
    #region Editor icon creation
    
    /// <summary>
    ///   Show the editor icon.
    /// </summary>
    public bool ShowEditorIcon = false;
    
    /// <summary>
    ///   Show the editor icon follow the object ?
    /// </summary>
    public bool IconFollowObject = false;

    /// <summary>
    ///   The sprite collection used for the editor icon.
    /// </summary>
    public tk2dSpriteCollectionData EditorSpriteCollection;
    
    /// <summary>
    ///   The editor icon indicating what this object is (Sprite index in Editor Sprite collection).
    /// </summary>
    public int EditorIcon = 0;
    
    /// <summary>
    ///   Color of the editor icon.
    /// </summary>
    public Color EditorIconColor = Color.white;
    
    /// <summary>
    ///   Add a collider when the object is added with editor.
    /// </summary>
    public bool AddColliderInEditor = false;

    /// <summary>
    ///   Add object settings when the object is added with editor.
    /// </summary>
    public bool AddObjectSettings = false;

    /// <summary>
    ///   Fit the editor collider to collider 2d on the prefab if the object is added with editor.
    /// </summary>
    public bool FitEditorCollider = true;

    #endregion


    //
    // OnEnable: initialize the editor preview
    //
    void OnEnable()
    {
        // Loaded only while unset, so every LevelElement enabled after the first reuses the same
        // assets.
        if (ExtentBrush == null)
            ExtentBrush = Resources.Load<Brush>("Brushes/brush_extent");
        
        if (EditorPreview == null)
            EditorPreview = Resources.Load("Prefabs/EditorPreview") as GameObject;
    }


    /// <summary>
    /// Creates the editor icon under the given object when ShowEditorIcon is set. Returns null when
    /// icons are off or the instantiated prefab has no EditorPreview component.
    /// </summary>
    public EditorPreview ShowEditorPreview(GameObject gameObject, bool isPainted = true)
    {
        if (this.ShowEditorIcon)
        {
            GameObject ep = GameObject.Instantiate(EditorPreview, gameObject.transform.position, Quaternion.identity) as GameObject;
            EditorPreview preview = ep.GetComponent<EditorPreview>();
            
            if (preview != null)
            {
                preview.transform.SetParent(gameObject.transform);
                preview.transform.SetParent(gameObject.transform);
                // Reset after parenting so the icon sits on the parent's origin.
                preview.transform.localPosition = Vector3.zero;
                preview.Sprite.SetSprite(this.EditorSpriteCollection, this.EditorIcon);
                preview.Sprite.color = this.EditorIconColor;
                preview.IsPainted = isPainted;
                preview.FollowParent = this.IconFollowObject;
                return preview;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Rebuilds the attach points from the current sprite or animation clip. Points whose names
    /// still exist keep their attachment, offset and rotation. Brushes always end with an empty
    /// list.
    /// </summary>
    public void UpdateAttachPoints()
    {
        if (AttachPoints == null)
            AttachPoints = new List<AttachPoint>();
        
        // Snapshot taken before clearing, so AddPoints can look up earlier entries and reuse their
        // settings.
        List<AttachPoint> oldPoints = new List<AttachPoint>(this.AttachPoints);
        
        this.AttachPoints.Clear();
        
        if (this.type != Type.Decor)
        {
            return;
        }
        
        switch (this.DecorType)
        {
            case DecorStyle.Static:
            case DecorStyle.Custom:
                // Also caches the sprite definition. SpriteIndex must be a valid index into the
                // collection's definitions.
                this.SpriteDefinition = this.SpriteCollection.spriteDefinitions[this.SpriteIndex];
                this.AddPoints(this.SpriteDefinition, oldPoints);
                break;
            
            case DecorStyle.Animated:
                
                // A missing clip leaves the list empty, dropping every previous point.
                tk2dSpriteAnimationClip clip = this.AnimationLibrary.GetClipById(this.AnimClipId);
                
                if (clip == null)
                {
                    return;
                }
                
                // Points from all frames are merged. Frames without a collection are skipped.
                foreach (tk2dSpriteAnimationFrame frame in clip.frames)
                {
                    tk2dSpriteCollectionData collection = frame.spriteCollection;
                    
                    if (collection != null)
                    {
                        this.AddPoints(collection.spriteDefinitions[frame.spriteId], oldPoints);
                    }
                }
                break;
        }
    }
    
    private void AddPoints(tk2dSpriteDefinition spriteDefinition, List<AttachPoint> oldPoints)
    {
      foreach (tk2dSpriteDefinition.AttachPoint point in spriteDefinition.attachPoints)
        {
            if (!point.name.IsNullOrEmpty())
            {
                AttachPoint aPoint = new AttachPoint(point.name);
                // IndexOf uses AttachPoint.Equals, which compares names only. A matching old point
                // is reused as is, with its configuration.
                int oldIndex = oldPoints.IndexOf(aPoint);
                if (oldIndex >= 0)
                    aPoint = oldPoints[oldIndex];
                
                // Also compared by name, so a name that appears on several frames is added once.
                if (!this.AttachPoints.Contains(aPoint))
                   this.AttachPoints.Add(aPoint);
            }
        } 
    }
    
    /// <summary>
    /// Validates the attachment at index, which must be in range. A rejected entry is set to null
    /// and the reason is returned. An empty string means the attachment is accepted.
    /// </summary>
    public string CheckAttachement(int index)
    {
        AttachPoint attPoint = this.AttachPoints[index];
        string msg = "";
        
        if (attPoint != null)
        {
            if (attPoint.Attachement is LevelElement)
            {
                LevelElement attach = (attPoint.Attachement as LevelElement);
                // Only decor level elements other than this one may be attached.
                if (attach.ElementType == Type.Brush)
                {
                    msg = "You cannot attach a brush to a level element.";
                }
                else if (attach == this)
                {
                    msg = "You cannot attach the same level element, it would break ingame.";
                }
            }
            else if (attPoint.Attachement != null && !(attPoint.Attachement is GameObject))
            {
                // A null attachment passes. Anything that is neither a LevelElement nor a
                // GameObject is refused.
                msg = "You cannot attach a " + attPoint.Attachement.GetType() + " to a level element.\nOnly game object and level elements are allowed.";
            }
        }
        
        if (!msg.IsNullOrEmpty())
        {
            // The slot becomes null instead of being removed, so the indices of the other points
            // stay the same.
            CleanAttachPoint(index);
        }
        
        return msg;
    }
    
    void CleanAttachPoint(int index)
    {
        AttachPoints[index] = null;
    }

    /// <summary>
    /// True when the layer shares at least one bit with the allowed mask. A combined layer matches
    /// if any one of its bits is allowed.
    /// </summary>
    public bool IsPaintable(DecorSystemLayer.LayerType layer)
    {
        return BitMask.HasAny((int)AllowedDecorSystems, (int)layer);
    }
    
    public bool IsPaintable(TileSystemLayer.LayerType layer)
    {
        return BitMask.HasAny((int)AllowedTileSystems, (int)layer);
    }
    
}


/// <summary>
/// Identity is the name alone: Equals and GetHashCode ignore attachment, offset and rotation.
/// UpdateAttachPoints relies on this to match old and new points.
/// </summary>
[Serializable]
public class AttachPoint
{
    public AttachPoint(string name)
    {
        this.Name = name;
    }
    
    [HideInInspector, ReadOnly(false)]
    public string Name;
    
    public Object Attachement;
    public Vector3 Offset;
    public Vector3 Rotation;
    
    public override bool Equals(object obj)
    {
        AttachPoint target = obj as AttachPoint;
        if (target == null)
            return false;
        
        return target.Name == this.Name;
    }
    
    public override int GetHashCode()
    {
        // A null name hashes to 0, and two null-named points compare equal.
        if (this.Name == null)
            return 0;
        
        return this.Name.GetHashCode();
    }
}

[Serializable]
public class LinkedElement
{
    public LevelElement Element;
    public TileSystemLayer.LayerType Layer = TileSystemLayer.LayerType.Foreground;
}
