/*
 * Gives each subclass T one shared instance, cached statically and found or created the first time
 * Instance is read; HasInstance only checks the cache. A component registers itself in OnAwake
 * when nothing is cached, but BaseComponent calls OnAwake only when the component may execute, so
 * otherwise Instance finds it by search.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ComponentSingleton<T> : BaseComponent where T : ComponentSingleton<T>
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                var objs = FindObjectsOfType(typeof(T));

                // With none found, a GameObject named "~" plus the type name is created to hold
                // it; with several, the first is used and an error logged.
                if (objs.Length == 0)
                {
                    GameObject go = new GameObject();
                    instance = go.AddComponent<T>();
                    go.name = "~" + typeof(T).Name;
                }
                else
                {
                    instance = (T)objs[0];

                    if (objs.Length > 1)
                    {
                        Debug.LogError("Something went wrong - there should never be more than one instance of " + typeof(T));
                    }
                }
            }

            return instance;
        }
    }

    public static T CreateInstance()
    {
        return Instance;
    }

    public static bool HasInstance()
    {
        return instance != null;
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        if (instance == null)
        {
            instance = (T)this;
        }
    }

    protected void DontDestroyOnLoad()
    {
        DontDestroyOnLoad(Instance.gameObject);
    }

    protected override void OnApplicationQuit()
    {
        base.OnApplicationQuit();
        DestroyImmediate(this);
    }
}
