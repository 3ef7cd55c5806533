/// <summary>
/// Marks a component that stays hidden in the inspector and hierarchy.
/// </summary>
public interface IHideInInspector
{
}
