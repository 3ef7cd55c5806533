/// <summary>
/// A component told when the level loader has set its saved values.
/// </summary>
public interface IDeserializable
{
    /// <summary>
    /// Called once the component's own saved fields are set.
    /// </summary>
    void OnDeserialized();

    /// <summary>
    /// Called once the whole game object and its children are loaded.
    /// </summary>
    void OnGameObjectDeserialized();
}
