/*
 * Wraps one file, a folder plus a file name, for saving and loading objects through Serializer
 * with optional Json.NET settings. Save creates the folder when it is missing and clears Modified.
 * Load, Exists and Delete use the combined file path.
 */
using System;
using Newtonsoft.Json;
using IO = System.IO;


public class SettingsFile {
    private readonly string path;
    private readonly string fileName;
    private readonly JsonSerializerSettings serializerSettings;

    public bool Modified { get; set; }

    public SettingsFile(string path, string fileName, JsonSerializerSettings settings = null) {
        this.serializerSettings = settings;

        this.path = path;
        // If combining fails, the error is logged and fileName stays null.
        try {
            this.fileName = IO.Path.Combine(this.path, fileName);
        }
        catch (Exception e) {
            UnityEngine.Debug.LogException(e);
        }
    }

    public void Save<T>(T conf) where T : class {
        // A failure to create the folder is only logged, and writing is still attempted.
        if (!IO.Directory.Exists(this.path)) {
            try {
                IO.Directory.CreateDirectory(this.path);
            }
            catch (Exception e) {
                UnityEngine.Debug.LogException(e);
            }
        }

        Serializer.SerializeObjectToFile(this.fileName, conf, this.serializerSettings, false);
        this.Modified = false;
    }

    public T Load<T>() where T : class {
        return Serializer.DeserializeObjectFromFile<T>(this.fileName, this.serializerSettings, false);
    }

    public bool Exists() {
        return IO.File.Exists(this.fileName);
    }

    public void Delete() {
        // Delete never throws; any error is logged.
        try {
            if (this.Exists()) {
                IO.File.Delete(this.fileName);
            }
        }
        catch (Exception e) {
            UnityEngine.Debug.LogException(e);
        }
    }
}
