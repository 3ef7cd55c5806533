/*
 * Gives each spawned instance a block of sorting orders taken downward from a static counter.
 * Renderers within one instance sort in array order, and later-spawned instances sort below
 * earlier ones. The counter resets to short.MaxValue on every scene load.
 */
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Defines a renderer sorting order within a group
/// </summary>
[DisallowMultipleComponent]
public sealed class RenderOrder : BaseComponent
{
    private static int globalOrder = short.MaxValue;

    [SerializeField, UsedImplicitly]
    private Transform parentTransform;

    [SerializeField, UsedImplicitly]
    private Renderer[] renderers;

    [SerializeField, ReadOnly(false)]

    private int order;

    static RenderOrder()
    {
        SceneLoader.OnLoadScene += ResetCurrentOrders;
    }

    private static void ResetCurrentOrders()
    {
        globalOrder = short.MaxValue;
    }

    private void OnSpawned()
    {
        Initialize();
    }

    private void Initialize()
    {
        // Example: a first instance with three renderers gets order 32764, and its renderers sort
        // at 32764, 32765 and 32766.
        order = globalOrder = globalOrder - renderers.Length;
        this.UpdateRendererOrder();
    }

    public void UpdateRendererOrder()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            var renderer = renderers[i];
            if (renderer != null)
            {
                renderer.sortingOrder = order + i;
            }
        }
    }
}
