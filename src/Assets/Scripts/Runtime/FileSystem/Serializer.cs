using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Writes and reads the game's files (levels, chapters, metadata, progression, settings) as JSON,
/// with the type names that polymorphic fields need. Binary files are the same JSON, gzip-compressed.
/// </summary>
public static class Serializer
{
    /// <summary>
    /// Engine value types (vectors, colors, bounds…) are written by their fields and writable properties only,
    /// so that computed properties such as Vector3.normalized are left out.
    /// </summary>
    private class ContractResolver : DefaultContractResolver
    {
        public static readonly ContractResolver Instance = new ContractResolver();

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
            if (type.IsValueType && type.Namespace != null && type.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal))
            {
                properties = properties.Where(property => property.Writable && property.Readable).ToList();
            }
            return properties;
        }
    }

    /// <summary>
    /// Resolves embedded type names only to the game's own types, engine value types and generic collections of those.
    /// </summary>
    private class TypeBinder : DefaultSerializationBinder
    {
        public static readonly TypeBinder Instance = new TypeBinder();

        public override Type BindToType(string assemblyName, string typeName)
        {
            // The type is resolved first and checked afterwards, so a file naming any other type
            // fails to load with JsonSerializationException.
            Type type = base.BindToType(assemblyName, typeName);
            if (!IsAllowedType(type))
            {
                throw new JsonSerializationException("Type is not allowed in game files: " + typeName);
            }
            return type;
        }
    }

    private static bool IsAllowedType(Type type)
    {
        if (type.IsArray)
        {
            return IsAllowedType(type.GetElementType());
        }
        if (type.IsGenericType && !type.IsGenericTypeDefinition)
        {
            // A closed generic passes only if its definition and every argument pass. For example,
            // List<Vector3> passes because List<> is in System.Collections.Generic and Vector3 is
            // an engine value type.
            return IsAllowedType(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowedType);
        }
        if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.Assembly == typeof(Serializer).Assembly)
        {
            return true;
        }
        // Types outside any namespace have a null Namespace.
        string ns = type.Namespace ?? string.Empty;
        // System value types such as DateTime pass. System reference types other than string do
        // not.
        return (type.IsValueType && (ns == "System" || ns.StartsWith("UnityEngine", StringComparison.Ordinal)))
            || ns == "System.Collections.Generic";
    }

    /// <summary>
    /// Defaults apply only when no settings are given. Given settings keep their own binder and
    /// type handling, and get this contract resolver set in place when they have none.
    /// </summary>
    private static JsonSerializerSettings CreateSettings(JsonSerializerSettings settings)
    {
        if (settings == null)
        {
            settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = TypeBinder.Instance,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects
            };
        }
        if (settings.ContractResolver == null)
        {
            settings.ContractResolver = ContractResolver.Instance;
        }
        return settings;
    }

    /// <summary>
    /// Writes the object to the file, as JSON text or, with <paramref name="useBinary"/>, as compressed JSON.
    /// </summary>
    public static bool SerializeObjectToFile<T>(string fileName, T obj, JsonSerializerSettings settings = null, bool useBinary = false, bool indented = false)
    {
        JsonSerializerSettings serializerSettings = CreateSettings(settings);
        // Passing typeof(T) makes TypeNameHandling.Auto write a root type name when the runtime
        // type of obj differs from T.
        string json = JsonConvert.SerializeObject(obj, typeof(T), indented ? Formatting.Indented : Formatting.None, serializerSettings);
        WriteFile(fileName, json, useBinary);
        return true;
    }

    /// <summary>
    /// Writes the object to the file as JSON text. A read-only file is marked read-only on disk;
    /// an existing file is only replaced with <paramref name="overwrite"/>.
    /// </summary>
    public static bool SerializeObjectToFile(string fileName, object obj, string password, bool readOnly, bool overwrite)
    {
        if (File.Exists(fileName))
        {
            if (!overwrite)
            {
                return false;
            }
            // The read-only flag is cleared first, because writing to a read-only file throws.
            File.SetAttributes(fileName, File.GetAttributes(fileName) & ~FileAttributes.ReadOnly);
        }

        string json = JsonConvert.SerializeObject(obj, Formatting.Indented, CreateSettings(null));
        WriteFile(fileName, json, false);
        if (readOnly)
        {
            File.SetAttributes(fileName, File.GetAttributes(fileName) | FileAttributes.ReadOnly);
        }
        return true;
    }

    /// <summary>
    /// Reads an object written by <see cref="SerializeObjectToFile{T}"/>. Compressed files are recognised whatever
    /// <paramref name="useBinary"/> says. An empty file gives the type's default value.
    /// </summary>
    public static T DeserializeObjectFromFile<T>(string fileName, JsonSerializerSettings settings = null, bool useBinary = false)
    {
        byte[] bytes = File.ReadAllBytes(fileName);
        if (bytes.Length == 0)
        {
            // For reference types this is null.
            return default(T);
        }

        string json;
        // 0x1f 0x8b is the gzip header, so compressed files load whatever useBinary says. A file
        // of two bytes or fewer is read as text.
        if (bytes.Length > 2 && bytes[0] == 0x1f && bytes[1] == 0x8b)
        {
            using (var input = new MemoryStream(bytes))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                json = reader.ReadToEnd();
            }
        }
        else
        {
            json = Encoding.UTF8.GetString(bytes);
        }
        return JsonConvert.DeserializeObject<T>(json, CreateSettings(settings));
    }

    private static void WriteFile(string fileName, string json, bool useBinary)
    {
        string directory = Path.GetDirectoryName(fileName);
        if (!string.IsNullOrEmpty(directory))
        {
            // A bare file name has no directory and is written relative to the working directory.
            FileHelper.CreateDirectoryIfNotExist(directory);
        }

        if (!useBinary)
        {
            // The text is written without a byte-order mark, so the bytes read back at 159 start
            // with the JSON itself.
            File.WriteAllText(fileName, json, new UTF8Encoding(false));
            return;
        }

        // The gzip stream is disposed before the file stream, so its trailer is written into the
        // file.
        using (var output = File.Create(fileName))
        using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            gzip.Write(bytes, 0, bytes.Length);
        }
    }
}
