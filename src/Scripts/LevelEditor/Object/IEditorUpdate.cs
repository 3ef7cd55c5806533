/// <summary>
/// A component told when the editor's object settings menu opens, updates and closes on its object.
/// </summary>
public interface IEditorUpdate
{
    void OnEditorOpen();
    void OnEditorUpdate();
    void OnEditorClose();
}
