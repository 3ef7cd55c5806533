/// <summary>
/// One parameterless Initialize call that implementers must provide for setup.
/// </summary>
public interface IInitializable
{
    void Initialize();
}
