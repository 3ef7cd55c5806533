/*
 * Holds game-wide settings in two forms: GameConf, static constants plus mutable static flags read
 * and written directly, and GameConfAsset, which saves named string, int, float and bool values in
 * four serialized typed dictionaries. GameConfAsset merges those four into one untyped lookup,
 * data, which Initialize rebuilds. Reads go through data, while SetValue and DeleteValue write
 * both the matching typed dictionary and data. Separate bool maps mark keys as const or read-only,
 * and setting either flag true clears the other.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameConf
{
    public const string LevelEditorVersion = "0.4";

    public const string LevelExtension = ".lvl";
    public const string FeedBackUrl    = "http://www.feedback.example/contact";
    public const string LevelsPath     = "Levels/";
    public const string Pools          = "Pool";
    public const string TrackingName   = "Demo";
    /// <summary>
    /// Declared static readonly rather than const, so its value is read at runtime instead of being
    /// copied into calling code at compile time.
    /// </summary>
    public static readonly string NewLevelName = "new_level";

    public const string StaticZombieLayer  = "Static Zombie";
    public const string DefaultZombieLayer = "Zombie";

    public const string LevelMetadataExtension = ".lvlm";
    public const string CoverExtension         = ".png";
    public const string ChapterExtension = ".chp";
    public const string ChapterMetadataExtension = ".chpm";

    public const int MaxAliveCorpses = 20;
    public const int MaxTriggerDetection = 50;
    // single chunk can contain multiple mesh indexed by meshs layer (walls, objects...)
    public const int MaxChunkSize = 100;

    //Editor
    public static int AdnGain = 2;
    /// <summary>
    /// Static fields rather than constants, so editor code can change snapping and zoom defaults
    /// while running.
    /// </summary>
    public static float SnapValue = 1f;

    public static float DefaultEditorZoom = 10f;

    public const float FallScale = 10f;
    public const float FallVelocityOffset = -4f;

    // Game runtime conf
    public static bool Paused = false;
    /// <summary>
    /// Like Paused, these are mutable statics shared process-wide, so any code that sets them
    /// changes the state seen everywhere else.
    /// </summary>
    public static bool LevelFinished = false;
    public static bool ActivateEffects = true;
    public static bool GuiEnabled = true;
    public static bool ActivateTracking = false;

    public const float MinZoom = 5f;
    public const float MaxZoom = 50f;

    public static bool LevelLost = false;
}

[System.Serializable]
public class GameConfAsset : CustomAsset, IInitializable
{
    /// <summary>
    /// Plain Dictionary that Unity does not serialize, so after loading it is empty until
    /// Initialize or CheckInitialization refills it from the typed dictionaries.
    /// </summary>
    private Dictionary<string, object> data = new Dictionary<string, object>();

    [SerializeField]
    private StringDictionary StringValues;

    [SerializeField]
    private IntDictionary IntValues;

    [SerializeField]
    private FloatDictionary FloatValues;

    [SerializeField]
    private BoolDictionary BoolValues;

    /// <summary>
    /// Per-key flags where true means const; a key absent from this map counts as false.
    /// </summary>
    [SerializeField]
    private BoolDictionary ConstValues;

    /// <summary>
    /// Per-key flags where true means read-only; a key absent from this map counts as false.
    /// </summary>
    [SerializeField]
    private BoolDictionary ReadOnlyValues;

    /// <summary>
    /// Rebuilds data from the typed dictionaries in the order string, int, float, bool; a key
    /// present in two of them keeps the later one's value, e.g. "speed" in both IntValues and
    /// FloatValues ends up as the float. The two flag maps are re-synced from their serialized
    /// lists as well.
    /// </summary>
    public void Initialize()
    {
        data = new Dictionary<string, object>();

        InitData(StringValues);
        InitData(IntValues);
        InitData(FloatValues);
        InitData(BoolValues);

        ConstValues.Initialize();
        ReadOnlyValues.Initialize();
    }

    /// <summary>
    /// Re-syncs the typed dictionary from its saved lists, then copies each pair into data; the key
    /// is cast with as string, so U must be string, or the null key makes the data assignment
    /// throw.
    /// </summary>
    private void InitData<U, T>(GenericDictionary<U, T> dico)
        where T : System.IConvertible
    {
        dico.Initialize();

        foreach (var t in dico)
            data[t.Key as string] = t.Value;
    }

    /// <summary>
    /// No lazy rebuild here: throws KeyNotFoundException for a missing key, including any key read
    /// before data has been filled.
    /// </summary>
    public object this[string key]
    {
        get
        {
            return data[key];
        }
    }        

    /// <summary>
    /// Reads the boxed value from data and converts it with the ConvertTo extension; a missing key
    /// throws KeyNotFoundException and a null or empty key throws ArgumentException.
    /// </summary>
    public T GetValue<T>(string key)
        where T : System.IConvertible
    {
        if (!key.IsNullOrEmpty())
            return data[key].ConvertTo<T>();
        else
        {
			throw new System.ArgumentException("GameConfAsset :: GetValue<" + typeof(T) + "> called with null or empty key");
        }
    }

    /// <summary>
    /// Chooses the typed dictionary by testing T against string, int, float and bool in that order,
    /// and the typed Add replaces an existing key's value; any other type throws ArgumentException
    /// before data is touched.
    /// </summary>
    public void SetValue<T>(string key, T value)
        where T : System.IConvertible
    {
        if (!key.IsNullOrEmpty())
        {
            if (Utils.IsType<T, string>())
                StringValues.Add(key, value.ConvertTo<string>());
            else if (Utils.IsType<T, int>())
                IntValues.Add(key, value.ConvertTo<int>());
            else if (Utils.IsType<T, float>())
                FloatValues.Add(key, value.ConvertTo<float>());
            else if (Utils.IsType<T, bool>())
                BoolValues.Add(key, value.ConvertTo<bool>());
            else
                throw new System.ArgumentException("GameConfAsset :: SetValue called with not handled type " + typeof(T));
        }
        else
        {
			throw new System.ArgumentException("GameConfAsset :: SetValue<" + typeof(T) + "> called with null or empty key");
        }

        // data receives the original value, while the typed dictionary above received the
        // ConvertTo result.
        data[key] = value;
    }

    /// <summary>
    /// CheckInitialization runs first, so a freshly loaded asset lists its keys without an explicit
    /// Initialize call.
    /// </summary>
    public Dictionary<string, object>.KeyCollection Keys
    {
        get
        {
            CheckInitialization();
            return data.Keys;
        }
    }

    public Dictionary<string, object>.ValueCollection Values
    {
        get
        {
            CheckInitialization();
            return data.Values;
        }
    }

    /// <summary>
    /// The typed dictionary is chosen by the runtime type of the stored value. No sync check runs
    /// first, so a key not yet in data throws KeyNotFoundException, and a stored value of any other
    /// type throws ArgumentException with both maps unchanged.
    /// </summary>
    public void DeleteValue(string key)
    {
        if (!key.IsNullOrEmpty())
        {
            var obj = data[key];

            if (obj is string)
            {
                StringValues.Remove(key);
                data.Remove(key);
            }
            else if (obj is int)
            {
                IntValues.Remove(key);
                data.Remove(key);
            }
            else if (obj is float)
            {
                FloatValues.Remove(key);
                data.Remove(key);
            }
            else if (obj is bool)
            {
                BoolValues.Remove(key);
                data.Remove(key);
            }
            else
            {
				throw new System.ArgumentException("GameConfAsset :: DeleteValue called with not handled type " + obj);
            }
        }
        else
        {
			throw new System.ArgumentException("GameConfAsset :: DeleteValue called with null or empty key");
        }
    }

    /// <summary>
    /// Keeps const and read-only mutually exclusive: setting const true clears the read-only flag,
    /// and the nested SetReadOnly call passes false, so it does not call back here. Setting false
    /// changes only this flag.
    /// </summary>
    public void SetConst(string key, bool value)
    {
        ConstValues[key] = value;

        if (IsReadOnly(key) && value)        
            SetReadOnly(key, false);        
    }

    /// <summary>
    /// Unknown keys count as not const.
    /// </summary>
    public bool IsConst(string key)
    {
        return ConstValues.ContainsKey(key) ? ConstValues[key] : false;
    }

    public void SetReadOnly(string key, bool value)
    {
        ReadOnlyValues[key] = value;

        if (IsConst(key) && value)        
            SetConst(key, false);        
    }

    public bool IsReadOnly(string key)
    {
        return ReadOnlyValues.ContainsKey(key) ? ReadOnlyValues[key] : false;
    }

    /// <summary>
    /// Compares counts only and rebuilds data when they differ, e.g. 3 strings + 2 ints + 0 floats
    /// + 1 bool = 6 entries expected in data.
    /// </summary>
    void CheckInitialization()
    {
        if (data.Count != StringValues.Count + IntValues.Count + FloatValues.Count + BoolValues.Count)
            Initialize();
    }

    /// <summary>
    /// Lets foreach walk the asset as key/value pairs of data, after the same count check.
    /// </summary>
    public Dictionary<string, object>.Enumerator GetEnumerator()
    {
        CheckInitialization();
        return data.GetEnumerator();
    }
}
