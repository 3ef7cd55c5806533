/// <summary>
/// One parameterless OnUpdate callback that implementers receive each update.
/// </summary>
public interface IUpdateable
{
    void OnUpdate();
}
