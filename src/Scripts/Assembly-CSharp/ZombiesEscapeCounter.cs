/*
 * Acts as an exit that counts escaping zombies toward an end-game condition, according to the
 * level's escape type. AddZombie gets the target's Character, checks its mutation against the
 * level's escape type, and adds one to the zombies-escape condition on a match. While enabled, the
 * counter is registered with the character selection manager as an Exit selection.
 */
using UnityEngine;

public class ZombiesEscapeCounter : BaseComponent, ISelectable
{
    new public Transform Root
    {
        get { return transform; }
    }

    public void AddZombie(GameObject target)
    {
        Character character;
        // Objects without a Character component are ignored.
        if (target.GetComponent(out character))
        {
            var mutation = character.Behaviour.Mutation;
            var escapeType = LevelSettings.Instance.ZombiesEscapeType;

            if (CountEscape(escapeType, mutation))
            {
                EndGameCondition.Instance.ZombiesEscapeCondition.Add();
            }
        }
    }

    private bool CountEscape(LevelSettings.EscapeType escapeType, Mutation mutation)
    {
        switch (escapeType)
        {
            case LevelSettings.EscapeType.Any:
                return true;
            case LevelSettings.EscapeType.Basic:
                // Basic counts only zombies with no transformation. Climber matches the Crawler
                // transformation type.
                return mutation.Transformation == null;
            case LevelSettings.EscapeType.Climber:
                return mutation.Transformation != null && mutation.Transformation.Type == MutationType.Crawler;
            case LevelSettings.EscapeType.Tank:
                return mutation.Transformation != null && mutation.Transformation.Type == MutationType.Tank;
            default:
                // Any escape type not listed counts nothing.
                return false;
        }
    }

    new public void OnEnable()
    {
        if (CanExecute)
        {
            CharacterSelectionManager.Instance.RegisterSelection(SelectionType.Exit, this);
        }
    }

    new public void OnDisable()
    {
        // Skips unregistering while the application is closing or when no selection manager
        // instance exists.
        if (CanExecute
            && ApplicationClosing == false
            && CharacterSelectionManager.HasInstance())
        {
            CharacterSelectionManager.Instance.UnregisterSelection(SelectionType.Exit, this);
        }
    }
}
