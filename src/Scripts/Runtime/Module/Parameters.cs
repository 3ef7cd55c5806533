/*
 * String-keyed values filled from alternating key/value arguments and read back converted to the
 * requested type; two instances are equal when their Id matches, whatever values they hold.
 */
using System;
using System.Collections.Generic;

public class Parameters {
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public string Id;

    public Parameters() {
    }

    public Parameters(string id) {
        Id = id;
    }

    public static Parameters Empty {
        get { return new Parameters(); }
    }

    public bool IsEmpty {
        get { return values.Count == 0; }
    }

    public static Parameters Set(params object[] keyValues) {
        return new Parameters().Update(keyValues);
    }

    /// <summary>
    /// Keys sit at even positions and must be strings; a repeated key keeps its last value, so
    /// Update("Damage", 3, "Damage", 5) stores 5.
    /// </summary>
    public Parameters Update(params object[] keyValues) {
        if (keyValues.Length % 2 != 0) {
            throw new ArgumentException("Parameters expects key/value pairs.");
        }
        for (int i = 0; i < keyValues.Length; i += 2) {
            Add((string)keyValues[i], keyValues[i + 1]);
        }
        return this;
    }

    public void Add(string key, object value) {
        values[key] = value;
    }

    public bool ContainsKey(string key) {
        return values.ContainsKey(key);
    }

    /// <summary>
    /// A missing key or a null value gives default; an exact type match is returned as is, enums
    /// (nullable ones too) go through Enum.ToObject, and others through Convert.ChangeType, so a
    /// stored int 3 read as float gives 3f.
    /// </summary>
    public T GetValue<T>(string key) {
        object value;
        if (!values.TryGetValue(key, out value) || value == null) {
            return default(T);
        }
        if (value is T) {
            return (T)value;
        }
        Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (type.IsEnum) {
            return (T)Enum.ToObject(type, value);
        }
        return (T)Convert.ChangeType(value, type);
    }

    public override bool Equals(object obj) {
        Parameters other = obj as Parameters;
        return other != null && other.Id == Id;
    }

    public override int GetHashCode() {
        return Id == null ? 0 : Id.GetHashCode();
    }
}
