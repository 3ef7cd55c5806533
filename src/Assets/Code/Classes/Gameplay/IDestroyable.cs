/// <summary>
/// Object that can be destroyed.
/// </summary>
public interface IDestroyable
{
}
