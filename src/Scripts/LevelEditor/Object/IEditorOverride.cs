using System.Reflection;
using SOLVAZO.LevelEditor;

/// <summary>
/// A component that draws some of its members in the editor's object settings menu itself.
/// Returns true when it has drawn the member, false to let the menu draw it.
/// </summary>
public interface IEditorOverride
{
    bool OverrideMemberUi(SelectionMenu selectionMenu, EditorComponent component, MemberInfo member);
}
