/*
 * Menu for a blocker whose scream effect is active: Open stores the mutation, and the first button
 * calls StopScream, which ends the effect through that mutation and then closes the menu, dropping
 * the reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreamMenu : BehaviourMenu<BlockerBehaviour>
{
    private BlockerMutation currentMutation;

    /// <inheritdoc />
    protected override void InitButtons()
    {
        base.InitButtons();

        Buttons[0].onClick.AddListener(StopScream);
    }

    public void Open(BlockerMutation mutation, CharacterBehaviour behaviour)
    {
        Open(behaviour as BlockerBehaviour);
        currentMutation = mutation;
    }

    /// <inheritdoc />
    public override void Close()
    {
        currentMutation = null;
        base.Close();
    }

    private void StopScream()
    {
        currentMutation.StopScreamerEffect(TargetBehaviour);
        Close();
    }
}
