/*
 * A resizable invisible wall whose colour and physics layer follow its wall type, and whose
 * collider can be switched on and off by signals. The Type setter looks up both the sprite colour
 * and the layer in per-type dictionaries. SetActive keeps isActive and collider.enabled in step.
 * After the object is deserialized, the trigger flag and active state are applied to the collider,
 * and then in edition mode the collider is disabled anyway.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[SerializeInEditor]
public class InvisibleWall : BaseComponent, IActivable, IDeserializable
{
    [SerializeField]
    private WallType type;

    [SerializeField,SerializeInEditor("Is Trigger")]
    private bool isTrigger;

    [SerializeField]
    private TypeColorDictionary colors;

    [SerializeField]
    private TypeLayerDictionary layers;

    [SerializeField]
    private Collider2D collider;

    [SerializeField]
    private tk2dTiledSprite sprite;

    [SerializeField]
    private ResizeHandles handles;

    [SerializeField]
    private float spriteDensity = 100;

    #region Properties

    /// <summary>
    /// Each assignment recolours the sprite and moves the GameObject to the layer mapped for the
    /// new type, so both dictionaries need an entry for every type that is used.
    /// </summary>
    [SerializeInEditor("Type")]
    private WallType Type
    {
        get { return type; }

        set
        {
            type = value;
            sprite.color = colors[type];
            gameObject.layer = layers[type].ToLayer();
        }
    }

    private bool isActive = true;

    [SerializeInEditor("Is Active")]
    public bool IsActive
    {
        get { return isActive; }

        private set 
        { 
            isActive = value; 
        }
    }

    #endregion

    #region IDeserializable callbacks
    public void OnDeserialized()
    {
    }

    public void OnGameObjectDeserialized()
    {
        // Apply trigger state
        collider.isTrigger = isTrigger;

        // Re-activation
        SetActive(isActive);

        // Runs after SetActive so that in edition mode the collider ends up disabled even when the
        // wall is active.
        OnPaint();
    }
    #endregion

    private void OnPaint()
    {
        if (Execution.SceneMode == Execution.Mode.Edition)
        {
            collider.enabled = false;
        }
    }

    #region IResizeHandler
    public void Resize(Parameters param = null)
    {
        if (param != null && param.ContainsKey("bounds"))
        {
            var bounds = param.GetValue<Bounds>("bounds");
            // Sprite size is the bounds size times spriteDensity, at least 1 on each axis: bounds
            // of 2.5 by 0.005 with density 100 give (250, 0.5), which is raised to (250, 1).
            var minSpriteDimension = new Vector2(1, 1);

            // Sprite    
            sprite.dimensions = Vector2.Max(new Vector2((bounds.max.x - bounds.min.x) * spriteDensity, (bounds.max.y - bounds.min.y) * spriteDensity), minSpriteDimension);
        }
    }
    #endregion

    #region Public methods
    public void SetActive(bool state)
    {
        IsActive = state;
        collider.enabled = IsActive;
    }
    #endregion

    #region Signals
    [SignalReceiver]
    public void SetActive()
    {
        SetActive(true);
    }

    [SignalReceiver]
    public void SetInactive()
    {
        SetActive(false);
    }

    [SignalReceiver]
    public void ToggleActivation()
    {
        SetActive(!IsActive);
    }
    #endregion
}

#region Dictionnaries
[Serializable]
public class TypeColorDictionary : UnityDictionary<WallType, Color>
{
    protected override void OnDeserialize()
    {
        SetComparer(WallTypeComparer.Instance);
    }
}

[Serializable]
public class TypeLayerDictionary : UnityDictionary<WallType, LayerMask>
{
    protected override void OnDeserialize()
    {
        SetComparer(WallTypeComparer.Instance);
    }
}

/// <summary>
/// Compares wall types by value and hashes them by their integer value; Instance is created on
/// first access and then reused.
/// </summary>
public class WallTypeComparer : IEqualityComparer<WallType>
{
    private static WallTypeComparer instance;
    public static WallTypeComparer Instance
    {
        get { return instance ?? (instance = new WallTypeComparer()); }
    }

    public bool Equals(WallType x, WallType y)
    {
        return x == y;
    }

    public int GetHashCode(WallType type)
    {
        return (int)type;
    }
}
#endregion
