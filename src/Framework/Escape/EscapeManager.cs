/*
 * Keeps a stack of escape handlers bound to the "Escape" action of the "General" input context, so
 * only the most recently registered handler runs when escape fires. Registering pushes a handler
 * and rebinds the callback to it. Unregistering pops one and rebinds to the new top, or clears the
 * callback once the stack is empty.
 */
using Framework.Inputs;
using System;
using System.Collections.Generic;

public class EscapeManager : ComponentSingleton<EscapeManager>
{
    readonly Stack<Action> actions = new Stack<Action>();
    UserAction escapeAction;

    protected override void OnCreate()
    {
        DontDestroyOnLoad();
        var context = InputManager.Instance.GetContext("General");
        escapeAction = context.GetAction("Escape");
        context.SetActionUpdateMode(escapeAction, UserAction.UpdateType.Automatic, UserAction.UpdateMode.Update);
    }

    public void RegisterEscape(Action escape)
    {
        if (escape == null)
        {
            throw new ArgumentNullException("escape", "Cannot register a null escape action");
        }

        actions.Push(escape);
        escapeAction.SetCallback(f => { escape(); });
    }

    public void UnregisterCurrent()
    {
        if (actions.Count > 0)
        {
            actions.Pop();
        }

        if (actions.Count > 0)
        {
            // The lambda peeks when escape fires, not when it is bound, so it runs whatever is on
            // top at that moment.
            escapeAction.SetCallback(f => { actions.Peek()(); });
        }
        else
        {
            escapeAction.ClearCallback();
        }
    }

    public void Clear()
    {
        actions.Clear();
        escapeAction.ClearCallback();
    }
}
