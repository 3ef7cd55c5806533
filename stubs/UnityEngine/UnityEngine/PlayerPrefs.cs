// Stand-in for the Unity engine: PlayerPrefs, small preferences kept in memory and saved as JSON in persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Entry
        {
            public string Type { get; set; }
            public string Value { get; set; }
        }

        private static Dictionary<string, Entry> s_Entries;
        private static bool s_Dirty;

        /// <summary>
        /// Preferences are kept in a JSON file under persistentDataPath, whereas Unity keeps them
        /// in a platform store such as the Windows registry.
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, Entry> Entries
        {
            get
            {
                if (s_Entries == null)
                {
                    s_Entries = new Dictionary<string, Entry>();
                    string path = FilePath;
                    if (File.Exists(path))
                    {
                        try
                        {
                            s_Entries = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path)) ?? new Dictionary<string, Entry>();
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
                        }
                    }
                }
                return s_Entries;
            }
        }

        private static void Set(string key, string type, string value)
        {
            Entries[key] = new Entry { Type = type, Value = value };
            s_Dirty = true;
        }

        private static bool TryGet(string key, string type, out string value)
        {
            if (key != null && Entries.TryGetValue(key, out Entry entry) && entry.Type == type)
            {
                value = entry.Value;
                return true;
            }
            value = null;
            return false;
        }

        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));

        public static int GetInt(string key, int defaultValue) => TryGet(key, "int", out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static void Save()
        {
            if (s_Entries == null || !s_Dirty)
            {
                return;
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Entries, new JsonSerializerOptions { WriteIndented = true }));
            s_Dirty = false;
        }

        internal static void ResetState()
        {
            s_Entries = null;
            s_Dirty = false;
        }
    }
}
