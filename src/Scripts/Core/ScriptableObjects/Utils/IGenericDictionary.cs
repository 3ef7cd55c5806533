/// <summary>
/// Marks the serializable dictionaries, whatever their key and value types.
/// </summary>
public interface IGenericDictionary
{
}
