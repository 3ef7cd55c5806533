/// <summary>
/// A component type with no members of its own beyond those of BaseComponent.
/// </summary>
public class LevelElementsPreview : BaseComponent
{
}
