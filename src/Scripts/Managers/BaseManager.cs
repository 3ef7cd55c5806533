/// <summary>
/// Base class of the scene managers (level loading, caches).
/// </summary>
public abstract class BaseManager : BaseComponent
{
}
