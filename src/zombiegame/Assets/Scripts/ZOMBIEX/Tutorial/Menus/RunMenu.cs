/*
 * Menu for a blocker whose run effect is active: Open stores the mutation, and the first button
 * calls Stop, which ends the run through that mutation and closes the menu, clearing the stored
 * reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class RunMenu : BehaviourMenu<BlockerBehaviour>
{
    private BlockerMutation blockerMutation;

    /// <inheritdoc />
    protected override void InitButtons()
    {
        base.InitButtons();

        Buttons[0].onClick.AddListener(Stop);
    }

    public void Open(BlockerMutation mutation, CharacterBehaviour behaviour)
    {
        Open(behaviour as BlockerBehaviour);
        blockerMutation = mutation;
    }

    /// <inheritdoc />
    public override void Close()
    {
        blockerMutation = null;
        base.Close();
    }

    private void Stop()
    {
        blockerMutation.StopRunEffect(TargetBehaviour);
        Close();
    }
}
