/*
 * Keeps a shared cache of Tags components and drops entries for destroyed objects whenever
 * SceneLoader raises OnLoadScene.
 */
using UnityEngine;

public class CacheManager : BaseManager
{
    public static readonly ComponentCache<Tags> TagsCache = new ComponentCache<Tags>();

    static CacheManager()
    {
        SceneLoader.OnLoadScene += CleanCache;
    }

    private static void CleanCache()
    {
        TagsCache.Clean();
    }
}
