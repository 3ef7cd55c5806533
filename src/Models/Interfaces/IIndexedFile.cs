/// <summary>
/// Interface for files that can be listed in an index (Thumbnails for example)
/// </summary>
public interface IIndexedFile
{
    /// <summary>
    /// The unique id of the file (RLE Encoded)
    /// </summary>
    ulong Id { get; set; }

    /// <summary>
    /// The name of the file. Equal to Id is no metadata is stored
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Path to the file (used in editor only)
    /// </summary>
    string Path { get; set; }
}
