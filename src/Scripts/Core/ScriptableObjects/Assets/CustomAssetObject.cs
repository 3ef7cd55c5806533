using UnityEngine;

/// <summary>
///     Base class for asset object to define shared 
///     informations such as tag or layer
/// </summary>
public abstract class CustomAssetObject : CustomAsset
{
    [Group("Common")]
    public Transform Prefab = null;

    [Group("Common")]
    public Tag Tag = Tag.Untagged;

    [Group("Common"), Layer]
    public LayerMask Layer;

    [Group("Common")]
    public string HierarchyName = "";

    /// <summary>
    /// Returns null when prefab is null or its name is not registered in the pool; CreateGameObject
    /// then instantiates instead.
    /// </summary>
    private GameObject GetGameObjectFromPool(Transform prefab, Transform parent = null)
    {
        if (prefab != null)
        {
            if (ComponentSingleton<GamePoolManager>.Instance.Contains(prefab.name))
            {
                return ComponentSingleton<GamePoolManager>.Instance.Spawn(  prefab,
                                                                            parent,
                                                                            Vector3.zero,
                                                                            default(Quaternion),
                                                                            true,
                                                                            true).gameObject;
            }
            else
            {
                Debug.LogWarningFormat("CustomAssetObject.GetGameObjectFromPool - Unknow prefab in pool: {0}", prefab.name);
            }
        }

        return null;   
    }

    /// <summary>
    /// Initiate a gameobject instance with current asset datas
    /// </summary>
    /// <param name="parent">parent passed to instantiate</param>
    public GameObject CreateGameObject(Transform parent = null, Vector3 position = new Vector3(), bool relative = true)
    {
        GameObject gameObject = null;

        if (Prefab)
        {
            if ( GameManager.Instance  != null)
            {
                // we instantiate only if pool is supported
                gameObject = GetGameObjectFromPool(Prefab, parent);
            }
            // Pool miss, or no GameManager: fall back to a plain instance of the prefab.
            if (gameObject == null)
            {
                gameObject = Instantiate(Prefab).gameObject;
            }
        }

        // Without a prefab, an empty object named after this asset is created.
        if (!gameObject)
            gameObject = new GameObject(name);
		// Parent is set for both pooled and fresh objects before positioning, so localPosition is
		// measured from that parent.
		gameObject.transform.parent = parent;
        // When relative, position is local to parent; otherwise it is in world space.
        if (relative)
            gameObject.transform.localPosition = position;
        else
            gameObject.transform.position = position;

        // Asset data is applied last, after parenting and placement.
        LoadFromAsset(gameObject);

        return gameObject;
    }

    /// <summary>
    /// Links the object back to this asset, so AssetComponent.ReloadFromAsset can reapply it later.
    /// </summary>
    void SetAssetComponent(GameObject gameObject)
    {
        AssetComponent assetComponent = gameObject.GetComponentSafe<AssetComponent>();
        assetComponent.Asset = this;
    }

    /// <summary>
    ///     Given a gameobject, initiate its fields with current asset options
    ///     without creating a new instance.
    /// </summary>
    /// <param name="gameObject">Gameobject to be initiated with asset datas</param>
    public virtual void LoadFromAsset(GameObject gameObject)
    {        
        // Untagged means the object's existing tags stay unchanged.
        if (Tag != Tag.Untagged)
            gameObject.SetTags(Tag);

        // Range checking
        if ((int)Layer > 31 || (int)Layer < 0)
        { 
            Debug.LogWarning("Layer " + LayerMask.LayerToName((int)Layer) + " is invalid - " + gameObject.name + " object layer set to 'Default'");
            gameObject.layer = LayerMask.NameToLayer("Default");
        }
        else
        { 
            gameObject.layer = (int)Layer;
        }

        // This always runs, even when the tag is skipped or the layer falls back.
        SetAssetComponent(gameObject);
    }
}
