/*
 * Extension helpers for GameObject and Component: hierarchy walks for layers, children and shadow
 * settings, get-or-add component access, and bool-returning lookups that hand the component back
 * through an out parameter. Most helpers return quietly on a null GameObject, but GetIdentifier,
 * GetPoolRetriever, the GetComponentSafe overloads and the out-parameter lookups have no null
 * check. AddTileEraser configures a TileEraser from tile data, and LoadCustomAsset and
 * ReloadCustomAsset both go through an AssetComponent on the same object.
 */
using System;
using System.Collections.Generic;
using Rotorz.Tile;
using UnityEngine;

public static class GameObjectExtensions
{
    public static void SetLayer(this GameObject go, string layerName, bool recurcive = false)
    {
        if (go != null)
        {
            go.layer = LayerMask.NameToLayer(layerName);

            if (recurcive)
            {
                // GetComponentsInChildren includes the root itself and, with true, inactive
                // descendants, so the whole subtree ends up on the layer.
                foreach (var transform in go.GetComponentsInChildren<Transform>(true))
                {
                    transform.gameObject.layer = LayerMask.NameToLayer(layerName);
                }
            }
        }
    }

    public static GameObject GetFirstChild(this GameObject go)
    {
        if (go != null)
        {
            // Enumerating a Transform yields its direct children in hierarchy order, so the loop
            // returns the first one; no children or a null object gives null.
            foreach (Transform t in go.transform)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a depth-first pre-order list where each child is followed by its own descendants, so
    /// A with children B (holding C) and D yields [B, C, D]. A null object yields an empty list,
    /// not null.
    /// </summary>
    public static List<GameObject> GetChildren(this GameObject go, bool recurcive = false)
    {
        var children = new List<GameObject>();
        if (go != null)
        {
            foreach (Transform t in go.transform)
            {
                children.Add(t.gameObject);
                if (recurcive)
                {
                    var goChildren = t.gameObject.GetChildren(true);
                    if (goChildren != null)
                    {
                        children.AddRange(goChildren);
                    }
                }
            }
        }
        return children;
    }

    public static TileEraser AddTileEraser(this GameObject go, TileSystem system, TileData tile, TileIndex index)
    {
        TileEraser eraser = null;
        // Nothing is added unless the tile carries the AddTileEraser user flag; in every other
        // case, including null arguments, the result is null.
        if (go != null && system != null && tile != null && tile.GetUserFlag(Tile.UserFlag.AddTileEraser))
        {
            eraser = go.GetComponent<TileEraser>();
            // An existing TileEraser is reused, so repeated calls reconfigure one component
            // instead of stacking several.
            if (eraser == null) { eraser = go.AddComponent<TileEraser>(); }
            eraser.Tiles = system;
            eraser.Index = index;
            eraser.OverrideExecution = true;
            eraser.ExecutionMode = Execution.Mode.Play;
        }
        return eraser;
    }

    public static void LoadCustomAsset(this GameObject go, CustomAssetObject asset)
    {
        if (go != null && asset != null)
        {
            // The asset loads into the object first. Afterwards, if the object has an
            // AssetComponent, the asset is stored on it, and ReloadCustomAsset later asks that
            // same component to reload.
            asset.LoadFromAsset(go);
            var assetComp = go.GetComponent<AssetComponent>();
            if (assetComp != null)
            {
                assetComp.Asset = asset;
            }
        }
    }

    public static void ReloadCustomAsset(this GameObject go)
    {
        if (go != null)
        {
            var assetComponent = go.GetComponent<AssetComponent>();
            if (assetComponent != null)
            {
                assetComponent.ReloadFromAsset();
            }
        }
    }

    public static void SetShadows(this GameObject go, bool castShadows, bool receiveShadows)
    {
        if (go != null)
        {
            var renderers = go.GetComponentsInChildren<Renderer>(true);
            foreach (var render in renderers)
            {
                // Renderers set to ShadowsOnly keep that mode, so shadow-only renderers are not
                // turned into visible or shadowless ones; every other renderer gets TwoSided or
                // Off.
                if (render.shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly)
                    render.shadowCastingMode = castShadows ? UnityEngine.Rendering.ShadowCastingMode.TwoSided : UnityEngine.Rendering.ShadowCastingMode.Off;

                render.receiveShadows = receiveShadows;
            }
        }
    }

    /// <summary>
    /// Works on any UnityEngine.Object; ReplaceLast is given the clone suffix and an empty
    /// replacement, and Trim removes whitespace left around it.
    /// </summary>
    public static void CleanName(this UnityEngine.Object go)
    {
        if (go != null)
        {
            go.name = go.name.ReplaceLast("(Clone)", "").Trim();
        }
    }

    /// <summary>
    /// Get-or-add: an object without an Identifier gets one before its ObjectId is read.
    /// </summary>
    public static int GetIdentifier(this GameObject go)
    {
        var identifier = go.GetComponent<Identifier>();
        if (identifier == null)
        {
            identifier = go.AddComponent<Identifier>();
        }
        return identifier.ObjectId;
    }

    public static PoolRetriever GetPoolRetriever(this GameObject go)
    {
        return go.GetComponent<PoolRetriever>();
    }

    public static TComponent GetComponentSafe<TComponent>(this GameObject go) where TComponent : Component
    {
        TComponent component = go.GetComponent<TComponent>();

        if (component == null)
        {
            component = go.AddComponent<TComponent>();
        }

        return component;
    }

    public static Component GetComponentSafe(this GameObject go, Type type)
    {
        Component component = go.GetComponent(type);

        if (component == null)
        {
            component = go.AddComponent(type);
        }

        return component;
    }

    /// <summary>
    /// The bool lets callers write if (go.GetComponent(out Foo f)) and use f directly; the null
    /// test uses Unity's Object equality, so a destroyed component counts as missing.
    /// </summary>
    public static bool GetComponent<TComponent>(this GameObject go, out TComponent component) where TComponent : Component
    {
        component = go.GetComponent<TComponent>();
        return component != null;
    }

    public static bool GetComponent<TComponent>(this Component comp, out TComponent component) where TComponent : Component
    {
        component = comp.GetComponent<TComponent>();
        return component != null;
    }

    public static bool GetComponentInChildren<TComponent>(this GameObject go, out TComponent component) where TComponent : Component
    {
        component = go.GetComponentInChildren<TComponent>();
        return component != null;
    }

    public static bool GetComponentInChildren<TComponent>(this Component comp, out TComponent component) where TComponent : Component
    {
        component = comp.GetComponentInChildren<TComponent>();
        return component != null;
    }

    public static bool GetComponentInParent<TComponent>(this GameObject go, out TComponent component) where TComponent : Component
    {
        component = go.GetComponentInParent<TComponent>();
        return component != null;
    }

    public static bool GetComponentInParent<TComponent>(this Component comp, out TComponent component) where TComponent : Component
    {
        component = comp.GetComponentInParent<TComponent>();
        return component != null;
    }
}
