/*
 * When signaled, shows, hides or toggles four parts of the GameHud singleton: time, objectives,
 * mutations and health bar. Each part follows its own editor-set Control value.
 */
using UnityEngine;

[SerializeInEditor("On Update HUD")]
public class HudControl : BaseComponent
{
    [SerializeInEditor("Show Time")]
    private Control showTime;
    [SerializeInEditor("Show Mutations")]
    private Control showMutations;
    [SerializeInEditor("Show Objectives")]
    private Control showObjectives;
    [SerializeInEditor("Show Health")]
    private Control showHealth;

    [SignalReceiver]
    public void UpdateHudControl()
    {
        // Parts are updated independently, in the order listed.
        UpdateHud(showTime, ComponentSingleton<GameHud>.Instance.TimeHud);
        UpdateHud(showObjectives, ComponentSingleton<GameHud>.Instance.ObjectiveHud);
        UpdateHud(showMutations, ComponentSingleton<GameHud>.Instance.MutationHud);
        UpdateHud(showHealth, ComponentSingleton<GameHud>.Instance.HealthBar);
    }

    /// <summary>
    /// Toggle checks the part's IsActive to choose Show or Hide. Values other than On, Off and
    /// Toggle leave the part unchanged.
    /// </summary>
    private void UpdateHud(Control hudControl, IUiActivable ui)
    {
        switch (hudControl)
        {
            case Control.On:
                ui.Show();
                break;

            case Control.Off:
                ui.Hide();
                break;

            case Control.Toggle:
                if (!ui.IsActive)
                    ui.Show();
                else
                    ui.Hide();
                break;

            default:
                break;
        }
    }
}
