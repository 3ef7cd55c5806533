/// <summary>
/// Sets the global Execution.SceneMode on awake from the inspector value, then overrides it with a
/// "mode" entry from the current scene's load parameters when one is present.
/// </summary>
public class PlayModeChooser : BaseComponent
{
    [Enum]
    public Execution.Mode CurrentMode = Execution.Mode.Play;

    protected override void OnAwake()
    {
        Execution.SceneMode = CurrentMode;

        if (!ComponentSingleton<SceneLoader>.Instance.CurrentSceneParams.IsEmpty)
        {        
            if (ComponentSingleton<SceneLoader>.Instance.CurrentSceneParams.ContainsKey("mode"))
            {
                Execution.SceneMode = ComponentSingleton<SceneLoader>.Instance.CurrentSceneParams.GetValue<Execution.Mode>("mode");
            }
        }
    }
}
