/*
 * In Start, collects the SignalSender fields marked SerializeInEditor on non-excluded,
 * SerializeInEditor-tagged components under its object, and wraps each field as a SenderLink
 * grouped by component. It then walks the receivers already stored on those senders. A receiver
 * whose target still exists is matched through the target's SignalReceiverLinker and added to
 * LinkCanvas as a hidden line. A receiver whose target is missing is removed from its sender.
 * SignalLinkerGui registration happens only in edition mode, and on destroy each sender link
 * removes its lines.
 */
using System.Collections.Generic;
using Framework.Events;
using UnityEngine;

[SerializeInEditor("Signal Sender", true)]
public sealed class SignalSenderLinker : BaseComponent
{
    public List<BaseComponent> ExcludedComponents;
    public List<GameObject> ExcludedGameObjects;

    private readonly Dictionary<BaseComponent, HashSet<SenderLink>> signals =
        new Dictionary<BaseComponent, HashSet<SenderLink>>();

    /// <summary>
    /// A static scratch list shared by all instances. It is cleared before each sender and again
    /// after the whole pass.
    /// </summary>
    private static readonly List<SignalReceiver> invalidReceivers = new List<SignalReceiver>();

    public Dictionary<BaseComponent, HashSet<SenderLink>> Signals
    {
        get { return signals; }
    }

    protected override bool OverrideExecutionMode(out Execution.Mode mode)
    {
        mode = Execution.Mode.Edition;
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
    /// Set once in Start, so it holds the start position.
    /// </summary>
    public Vector3 Position { get; private set; }

    protected override void OnAwake()
    {
        base.OnAwake();

        if (Execution.SceneMode == Execution.Mode.Edition)
        {
            // Outside edition mode no GUI helper is attached.
            SignalLinkerGui.Create(gameObject).SenderLinker = this;
        }
    }

    private void Start()
    {
        Position = transform.position;

        // Unlike the receiver scan, this call leaves out inactive children.
        foreach (BaseComponent component in gameObject.GetComponentsInChildren<BaseComponent>())
        {
            if (ExcludedComponents.Contains(component)
                || ExcludedGameObjects.Contains(component.gameObject))
            {
                continue;
            }

            if (!component.HasAttribute<SerializeInEditorAttribute>())
            {
                continue;
            }

            var fieldInfos = ReflectionHelper.GetFields(
                component.GetType(),
                ReflectionHelper.InstanceLookup | ReflectionHelper.PrivateLookup,
                typeof(SignalSender),
                new[] { typeof(SerializeInEditorAttribute) });

            foreach (var fieldInfo in fieldInfos)
            {
                // As with receivers, dev-only senders are skipped for non-developer users, and
                // Title falls back to the field name.
                var attribute = fieldInfo.GetAttribute<SerializeInEditorAttribute>();

                if (attribute.DevOnly && !UserManager.IsUserDev)
                {
                    continue;
                }

                var signal = new SenderLink
                {
                    GameObject = gameObject,
                    Component = component,
                    SignalSender = fieldInfo.GetValue(component) as SignalSender,
                    Name = fieldInfo.Name,
                    Title = attribute.Name.IsNullOrEmpty() ? fieldInfo.Name : attribute.Name
                };

                AddSender(component, signal);
            }
        }

        // This matching needs the receiver linkers' tables, which they fill in OnAwake, to exist
        // by the time this Start runs.
        foreach (var senders in signals)
        {
            foreach (var send in senders.Value)
            {
                invalidReceivers.Clear();

                foreach (SignalReceiver receiver in send.SignalSender.GetReceivers())
                {
                    if (receiver.Target != null)
                    {
                        // A receiver whose target has no SignalReceiverLinker, or whose method is
                        // no longer listed there, is neither drawn nor removed.
                        var linker = receiver.Target.GetComponent<SignalReceiverLinker>();

                        if (linker != null)
                        {
                            ReceiverLink link = linker.GetReceiverLink(receiver.Receiver, receiver.MethodName);

                            if (link != null)
                            {
                                link.SignalReceiver = receiver;
                                // Passing false keeps restored links hidden until the Signals tool
                                // shows them.
                                LinkCanvas.Instance.AddLink(send, link, false);
                            }
                        }
                    }
                    else
                    {
                        invalidReceivers.Add(receiver);
                    }
                }

                // Removal happens after the receiver loop, so the sender's collection is not
                // changed while it is being enumerated.
                foreach (var receiver in invalidReceivers)
                {
                    send.SignalSender.RemoveReceiver(receiver);

                    if (ShowDebug)
                    {
                        Debug.LogWarning("SignalReceiverLinker:: Start - An invalid receiver as been removed from "
                                         + gameObject.name);
                    }
                }
            }
        }

        invalidReceivers.Clear();
    }

    private void AddSender(BaseComponent component, SenderLink senderLink)
    {
        if (component == null)
        {
            return;
        }

        GetSignalGroup(component).Add(senderLink);
    }
    
    private HashSet<SenderLink> GetSignalGroup(BaseComponent component)
    {
        if (!signals.ContainsKey(component))
        {
            signals[component] = new HashSet<SenderLink>();
        }

        return signals[component];
    }

    /// <summary>
    /// Skipped while the application closes or a scene loads; otherwise every sender link removes
    /// its lines.
    /// </summary>
    private void OnDestroy()
    {
        if (ApplicationClosing || SceneLoader.IsLoading)
        {
            return;
        }

        foreach (var component in signals)
        {
            foreach (var signal in component.Value)
            {
                signal.OnDestroy();
            }
        }
    }
}
