/*
 * Gives editor menus access to the level editor through the UI singleton.
 */
namespace SOLVAZO.LevelEditor {

    public abstract class EditorBaseMenu : BaseComponent {

        protected LevelEditorManager LevelEditor => ComponentSingleton<LevelEditorUi>.Instance.LevelEditor;
    }
}
