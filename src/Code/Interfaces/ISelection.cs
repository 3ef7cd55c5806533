/// <summary>
/// Paired Select and DeSelect calls for switching the selected state.
/// </summary>
public interface ISelection
{
    void Select();

    void DeSelect();
}
