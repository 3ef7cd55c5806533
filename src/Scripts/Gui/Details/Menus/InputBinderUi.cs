/*
 * Shows the current input of each listed action and rebinds one when its button is clicked. A
 * click clears any scan in progress, shows the waiting text, then polls an InputScanner each frame
 * until an input is found. The input is then stored on the action, all inputs are saved and the
 * labels are refreshed. Each time, actions are looked up by name in one input context.
 */
using System;
using System.Collections;
using Framework.Inputs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InputBinderUi : BaseComponent
{
    [Serializable]
    public class Binding
    {
        public string ActionName;
        public int Index;
        public Button Button;
        public TextMeshProUGUI Label;
    }

    [SerializeField]
    private string contextName;
    [SerializeField]
    private Binding[] bindings = new Binding[0];
    [SerializeField]
    private string[] axisNames = new string[0];
    [SerializeField]
    private string waitingText = "...";

    private Coroutine scanning;

    protected override void OnAwake()
    {
        base.OnAwake();
        foreach (Binding binding in bindings)
        {
            // Each listener captures its own binding through this local.
            Binding current = binding;
            current.Button.onClick.AddListener(() => StartBinding(current));
        }
        ResetUi();
    }

    public void ResetUi()
    {
        if (scanning != null)
        {
            // A scan in progress is abandoned, and the loop below restores its label.
            StopCoroutine(scanning);
            scanning = null;
        }

        foreach (Binding binding in bindings)
        {
            UserAction action = GetAction(binding);
            binding.Label.text = action != null ? action.GetInputName(binding.Index) : string.Empty;
        }
    }

    private UserAction GetAction(Binding binding)
    {
        Context context = ComponentSingleton<InputManager>.Instance.GetContext(contextName);
        return context != null ? context.GetAction(binding.ActionName) : null;
    }

    private void StartBinding(Binding binding)
    {
        UserAction action = GetAction(binding);
        // A missing or non-rebindable action ignores the click and leaves any scan in progress
        // running.
        if (action == null || !action.Rebindable)
        {
            return;
        }
        ResetUi();
        scanning = StartCoroutine(Bind(binding, action));
    }

    private IEnumerator Bind(Binding binding, UserAction action)
    {
        binding.Label.text = waitingText;
        var scanner = new InputScanner(binding.Index, axisNames);

        // The click that started the binding is not the input to bind.
        yield return null;

        InputScanner.Result result = scanner.Scan();
        while (result == null)
        {
            yield return null;
            result = scanner.Scan();
        }

        action.SetInput(result);
        ComponentSingleton<InputManager>.Instance.SaveInputs();
        // Cleared first so that ResetUi does not try to stop this same coroutine.
        scanning = null;
        ResetUi();
    }
}
