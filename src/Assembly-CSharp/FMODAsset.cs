/// <summary>
///     A reference to an FMOD Studio event (its GUID and its path), kept in the <see cref="FmodAssetIndex"/>.
/// </summary>
public class FMODAsset : AssetElement {
    /// <summary>
    ///     GUID of the event, which the sound manager plays.
    /// </summary>
    public string id;

    /// <summary>
    ///     Path of the event, e.g. "event:/Environment/Env_Fire".
    /// </summary>
    public string path;
}
