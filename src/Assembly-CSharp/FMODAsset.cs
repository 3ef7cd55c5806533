/// <summary>
/// Asset element carrying two strings, an id and a path, and no logic.
/// </summary>
public class FMODAsset : AssetElement {
    public string id;

    public string path;
}
