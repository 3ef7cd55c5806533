/// <summary>
/// A timeline settings object that can open its own editor.
/// </summary>
public interface ITimelineSettings
{
    void OpenEditor();
}
