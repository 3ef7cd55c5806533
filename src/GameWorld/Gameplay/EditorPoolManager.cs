namespace SOLVAZO.LevelEditor
{
    /// <summary>
    /// The pool of the level editor's ui objects (signal menus, previews, list items).
    /// </summary>
    public class EditorPoolManager : AbstractPoolManager<EditorPoolManager>
    {
        protected override void OnCreate()
        {
            base.OnCreate();

            ExecutionMode      = Execution.Mode.Edition;
            PoolName           = "EditorPool";
            PoolManagerSource  = "Prefabs/EditorPool";
            PoolSettingsSource = "Assets/EditorPoolSettings";
        }
    }
}
