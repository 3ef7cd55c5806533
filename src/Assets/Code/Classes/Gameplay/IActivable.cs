/// <summary>
/// Object that can be activated and deactivated.
/// </summary>
public interface IActivable
{
    bool IsActive { get; }
}
