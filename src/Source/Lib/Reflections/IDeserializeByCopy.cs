/// <summary>
/// An object that, when loaded, copies the deserialized values into the existing instance
/// instead of being replaced by the deserialized one.
/// </summary>
public interface IDeserializeByCopy
{
    void ApplyDeserialize(object serialized);
}
