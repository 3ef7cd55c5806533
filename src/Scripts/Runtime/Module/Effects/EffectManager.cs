/*
 * Maps effect names to VisualEffect assets read from VisualEffectIndex at Awake and plays them by
 * spawning their prefab through GamePoolManager. The string overload looks the name up and hands
 * off to the VisualEffect overload. That overload checks GameConf.ActivateEffects and the prefab,
 * then spawns under the given parent or, when none is given, under this manager's own transform.
 * The manager survives scene loads and sits at the origin.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : ComponentSingleton<EffectManager> {

    private readonly Dictionary<string, VisualEffect> effects = new Dictionary<string, VisualEffect>();

    protected override void OnAwake() {
        base.OnAwake();
        foreach (var indexedAsset in VisualEffectIndex.Index.Values) {
            var effect = indexedAsset as VisualEffect;

            // Index entries that are null or not a VisualEffect are logged and skipped rather than
            // stopping the load.
            if (effect == null) {
                Debug.LogError("EffectManager contains a null VisualEffect");
                continue;
            }

            if (effect.Prefab == null) {
                Debug.LogError($"Effect {effect.name} prefab is null, effect cannot work. Check its settings.");
                continue;
            }

            var effectController = effect.Prefab.GetComponent<VisualEffectController>();

            // A missing controller or a mismatched DespawnOnDisable is only logged; the effect is
            // still registered below.
            if (effectController == null) {
                Debug.LogError($"Effect {effect.name} does not contains VisualEffectController component. Reload visual effects from menu Game/Indexes/Rebuild Visual Effect Index");
            } else if (effectController.DespawnOnDisable != effect.DespawnOnDisable) {
                Debug.LogWarning($"Effect {effect.name} VisualEffectController DespawnOnDisable value is not valid Reload visual effects from menu Game/Indexes/Rebuild Visual Effect Index");
            }

            // Keyed by asset name; Dictionary.Add throws ArgumentException when two indexed assets
            // share a name.
            effects.Add(indexedAsset.name, effect);
        }
        // This transform is the fallback parent in GetEffect, and it is kept at the origin.
        transform.position = Vector3.zero;
        DontDestroyOnLoad();
    }

    /// <summary>
    /// Returns null when the name is null or empty, when it is not registered, or when the
    /// VisualEffect overload spawns nothing.
    /// </summary>
    public Transform PlayEffect(string effectName, Transform parent = null, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), bool changeSortingLayer = false, int sortingLayer = 0, int sortingOrder = 0) {
        Transform effect = null;
        if (!effectName.IsNullOrEmpty()) {
            if (effects.ContainsKey(effectName)) {
                if (ShowDebug) Debug.Log("EffectManager:: Play Effect " + effectName);
                var fx = effects[effectName];
                effect = PlayEffect(fx, parent, position, rotation, changeSortingLayer, sortingLayer, sortingOrder);
            } else {
                Debug.LogWarning("EffectManager:: Effect not found: " + effectName);
            }
        } else {
            Debug.LogWarning("EffectManager:: Cannot play null or empty effect");
        }
        return effect;
    }

    public Transform PlayEffect(VisualEffect effect, Transform parent = null, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), 
        bool changeSortingLayer = false, int sortingLayer = 0, int sortingOrder = 0) {
        Transform fx = null;
        // With effects switched off in GameConf nothing spawns and null is returned, so callers
        // must accept a null Transform.
        if (GameConf.ActivateEffects && effect != null) {
            if (effect.Prefab != null) {
                fx = GetEffect(effect, parent, position, rotation);
                // sortingLayer and sortingOrder are ignored unless changeSortingLayer is true.
                if (changeSortingLayer) {
                    fx.GetComponent<VisualEffectController>().SetOrder(sortingLayer, sortingOrder);
                }
            } else {
                Debug.LogWarning($"Cannot play Effect {effect.name}, its prefab is not set.");
            }
        }
        return fx;
    }

    private Transform GetEffect(VisualEffect effect, Transform parent, Vector3 position, Quaternion rotation) {
        if (parent == null) {
            parent = transform;
        }
        var effectInstance = GamePoolManager.Instance.Spawn(effect.Prefab, parent, position, rotation, true, true);
        // The pooled instance is renamed after the effect each time it is spawned.
        effectInstance.name = effect.name;
        return effectInstance;
    }
}
