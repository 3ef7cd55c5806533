/*
 * Wraps a MutationsConfig as an asset, and its Initialize passes straight through.
 */
using UnityEngine;

public class MutationsConfigAsset : CustomAsset, IInitializable
{
    public MutationsConfig MutationConfig;

    public void Initialize()
    {
        MutationConfig.Initialize();
    }
}
