/*
 * On awake, scans every BaseComponent under its object, including inactive ones, that carries
 * SerializeInEditor and is not excluded. For each method the reflection query returns with
 * SignalReceiver, it records a ReceiverLink, grouped by component and then by method name.
 * SignalSenderLinker looks these links up by component and method to restore saved connections.
 * The linker also registers with SignalLinkerGui so the link menu can offer the receivers.
 */
using System.Collections.Generic;
using UnityEngine;

[SerializeInEditor]
public sealed class SignalReceiverLinker : BaseComponent
{
    public List<BaseComponent> ExcludedComponents;
    public List<GameObject> ExcludedGameObjects;

    private readonly Dictionary<BaseComponent, Dictionary<string, ReceiverLink>> methods =
        new Dictionary<BaseComponent, Dictionary<string, ReceiverLink>>();

    public Dictionary<BaseComponent, Dictionary<string, ReceiverLink>> Methods
    {
        get { return methods; }
    }

    protected override bool OverrideExecutionMode(out Execution.Mode mode)
    {
        mode = Execution.Mode.Edition;
        EditorVisibility = Visibility.Visible;

        return true;
    }

    public string ElementTitle
    {
        get
        {
            var objectSettings = GetComponentInParent<ObjectSettings>();

            if (objectSettings != null)
            {
                return objectSettings.ElementTitle;
            }

            return null;
        }
    }

    /// <summary>
    /// Captured in Start, so it holds the position at that moment and does not follow later moves.
    /// </summary>
    public Vector3 Position { get; private set; }

    private void Start()
    {
        Position = transform.position;
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        SignalLinkerGui.Create(gameObject).ReceiverLinker = this;

        foreach (BaseComponent component in gameObject.GetComponentsInChildren<BaseComponent>(true))
        {
            if (ExcludedComponents.Contains(component) || ExcludedGameObjects.Contains(component.gameObject))
            {
                continue;
            }

            if (!component.HasAttribute<SerializeInEditorAttribute>())
            {
                continue;
            }

            var methodsInfo = ReflectionHelper.GetMethods(
                component.GetType(),
                ReflectionHelper.InstanceLookup,
                typeof(void),
                new[] { typeof(SignalReceiverAttribute) });

            foreach (var method in methodsInfo)
            {
                var attribute = method.GetAttribute<SignalReceiverAttribute>();

                // Dev-only receivers are left out entirely for non-developer users, so they never
                // become link targets.
                if (attribute.DevOnly && !UserManager.IsUserDev)
                {
                    continue;
                }

                // The title falls back to the method name when the attribute gives no name.
                var signal = new ReceiverLink
                {
                    GameObject = gameObject,
                    Component = component,
                    Name = method.Name,
                    Title = attribute.Name.IsNullOrEmpty() ? method.Name : attribute.Name
                };

                AddReceiver(component, signal);
            }
        }
    }

    /// <summary>
    /// Returns null for a null component, an unknown component or an unknown method name instead of
    /// throwing. This lets SignalSenderLinker skip saved receivers that no longer match.
    /// </summary>
    public ReceiverLink GetReceiverLink(BaseComponent component, string methodName)
    {
        ReceiverLink link = null;

        if (component != null && methods.ContainsKey(component))
        {
            var group = methods[component];

            if (group != null && group.ContainsKey(methodName))
            {
                link = group[methodName];
            }
        }

        return link;
    }

    /// <summary>
    /// Creates the inner dictionary on first use of a component.
    /// </summary>
    private Dictionary<string, ReceiverLink> GetMethodGroup(BaseComponent component)
    {
        if (!methods.ContainsKey(component))
        {
            methods[component] = new Dictionary<string, ReceiverLink>();
        }

        return methods[component];
    }

    private void AddReceiver(BaseComponent component, ReceiverLink receiverLink)
    {
        if (component == null)
        {
            return;
        }

        // Dictionary.Add throws if one component yields two methods with the same name.
        GetMethodGroup(component).Add(receiverLink.Name, receiverLink);
    }

    private void OnDestroy()
    {
        // Skipped while the application closes or a scene is loading; otherwise every receiver
        // link removes its lines from LinkCanvas.
        if (ApplicationClosing || SceneLoader.IsLoading)
        {
            return;
        }

        foreach (var component in methods)
        {
            foreach (var method in component.Value)
            {
                method.Value.OnDestroy();
            }
        }
    }
}
