/*
 * Pool manager for edit mode. After base creation, it sets its execution mode, its pool name and
 * the paths for its prefab and settings.
 */
namespace SOLVAZO.LevelEditor
{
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
