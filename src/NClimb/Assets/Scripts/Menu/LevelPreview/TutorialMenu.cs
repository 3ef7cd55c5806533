/*
 * Reads the level and an optional mutation flag from the current scene's parameters and, on button
 * click, loads either the mutation chart or the game scene with that level.
 */
using UnityEngine;

/// <summary>
/// Loads menu elements from given level's data
/// </summary>
public class TutorialMenu : BaseComponent 
{
    [SerializeField]
    private MenuType menuType;

    private Level level;
    bool showMutations;

    private void Start()
    {
        var param = ComponentSingleton<SceneLoader>.Instance.CurrentSceneParams;
        if (!param.IsEmpty)
        {
            if (param.ContainsKey("level"))
                level = param.GetValue<Level>("level");

            // show_mutations is honoured only on a Controls menu; any other menu always leads to
            // the game scene.
            if (menuType == MenuType.Controls && param.ContainsKey("show_mutations"))
            {
                showMutations = param.GetValue<bool>("show_mutations");
            }
            else
            {
                showMutations = false;
            }


            // An error is logged only when parameters exist but provide no level; with no
            // parameters the fields keep their defaults and no message is logged.
            if (level == null)
                Debug.LogErrorFormat("Cannot load level menu correctly, level is null.");
        }
    }

    private enum MenuType
    {
        Controls,
        Mutations
    }

    public void OnButtonClick()
    {
        // The chart scene loads without the loading screen and the game scene with it; both
        // receive the level under "level".
        if (showMutations)
        {
            ComponentSingleton<SceneLoader>.Instance.LoadNextScene("MutationChartScene", new LoadingParameters()
            {
                ShowLoading = false
            }, Parameters.Set(new object[]{
                    "level", level
                }));
        }
        else
        {
            ComponentSingleton<SceneLoader>.Instance.LoadNextScene("GameScene", new LoadingParameters()
            {
                ShowLoading = true
            }, Parameters.Set(new object[]{
                    "level", level
                }));
        }
    }
}
