/// <summary>
/// One parameterless Use call through which an object gets used.
/// </summary>
public interface IInteractable
{
    void Use();
}
