/*
 * Exposes the FMOD asset index named FmodAssetIndex, plus a dictionary keyed by event path that is
 * built from it on first access.
 */
using System.Collections.Generic;
using FMODUnity;


public class FmodAssetIndex : AssetElementIndex {
    public const string IndexName = "FmodAssetIndex";

    private static FmodAssetIndex index;

    public static FmodAssetIndex Index {
        get {
            return GetIndex(ref index, IndexName);
        }
        set {
            index = value;
        }
    }

    private static Dictionary<string, FMODAsset> pathIndex;

    public static Dictionary<string, FMODAsset> PathIndex {
        get {
            // The dictionary is built once and not rebuilt when Index is replaced. Dictionary.Add
            // throws if two assets share a path.
            if (pathIndex == null) {
                pathIndex = new Dictionary<string, FMODAsset>(Index.Values.Count);

                foreach (FMODAsset sound in Index.Values) {
                    pathIndex.Add(sound.path, sound);
                }
            }
            return pathIndex;
        }
    }
}
