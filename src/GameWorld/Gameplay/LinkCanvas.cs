/*
 * Runs the editor's signal-link overlay as a set of LinkDrawer lines, each pairing a SenderLink
 * with a ReceiverLink. The overlay shows when the toolbox switches to the Signals tool and hides
 * for any other tool. Showing and hiding swap alpha and raycast blocking between this canvas group
 * and the root group, and open or close the per-object linker menus. Lines are redrawn in Update
 * only while drawLinks is set. ForceDraw and camera zoom end set the flag, and it clears once
 * drawLinksTimer is complete or stopped. Linkers add lines, and endpoint destruction removes them.
 */
using System.Collections.Generic;
using Framework.Events;
using SOLVAZO.LevelEditor;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class LinkCanvas : ComponentSingleton<LinkCanvas>
{
    /// <summary>
    /// Every AddLink call creates a new drawer, so the set holds one entry per call.
    /// </summary>
    private readonly HashSet<LinkDrawer> links = new HashSet<LinkDrawer>();

    public Canvas Canvas
    {
        get
        {
            return canvas;
        }
    }

    [SerializeField] private Canvas canvas;

    [SerializeField]
    [FormerlySerializedAs("canvas")]
    private CanvasGroup canvasGroup;
    [SerializeField] private CanvasGroup rootCanvasGroup;

    public SignalLinkerMenu SignalMenuPrefab;
    public SignalPreviewMenu SignalPreviewPrefab;

    public ToggleGroup ToggleGroup;

    private bool drawLinks = true;
    private Timer drawLinksTimer;

    public void Start()
    {
        // These are static events and keep a reference to this component, so OnDestroy must remove
        // each subscription.
        CameraZoom.OnZoomEnd += OnZoom;
        Toolbox.OnCurrentToolChanged += OnToolChanged;
        SceneLoader.OnLoadScene += OnLoadLevel;
    }

    public void OnDestroy()
    {
        Toolbox.OnCurrentToolChanged -= OnToolChanged;
        CameraZoom.OnZoomEnd -= OnZoom;
        SceneLoader.OnLoadScene -= OnLoadLevel;
    }

    private void OnZoom()
    {
        drawLinks = true;
    }

    private void Update()
    {
        // Hide sets enabled to false, so a hidden overlay skips all drawing.
        if (!enabled || !drawLinks)
        {
            return;
        }

        foreach (LinkDrawer link in links)
        {
            link.Draw();
        }

        // Zoom end sets only the flag and does not restart the timer. If the timer has already
        // finished, Update draws once and then clears the flag.
        if (drawLinksTimer.IsCompleteOrStopped())
        {
            drawLinks = false;
        }
    }

    /// <summary>
    /// Hiding first turns off every preview. The previews are then destroyed and the set is
    /// emptied, so lines from the previous level do not carry into the new one.
    /// </summary>
    private void OnLoadLevel()
    {
        Hide();

        foreach (LinkDrawer linkDrawer in links)
        {
            linkDrawer.Destroy();
        }

        links.Clear();
    }

    /// <summary>
    /// The enabled checks keep repeated tool-change events from opening or closing the menus twice.
    /// </summary>
    private void OnToolChanged(Toolbox.ToolType toolType, Toolbox.ToolMode toolMode)
    {
        if (toolType == Toolbox.ToolType.Signals)
        {
            if (!enabled)
            {
                Show();
            }
        }
        else
        {
            if (enabled)
            {
                Hide();
            }
        }
    }

    /// <summary>
    /// Takes input on this canvas group and disables the root group, then shows every line and
    /// starts a forced redraw.
    /// </summary>
    public void Show()
    {
        SignalLinkerGui.Open();

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;

        rootCanvasGroup.alpha = 0f;
        rootCanvasGroup.blocksRaycasts = false;

        enabled = true;

        foreach (LinkDrawer link in links)
        {
            link.Show();
        }

        ForceDraw();
    }

    public void ForceDraw()
    {
        drawLinks = true;
        drawLinksTimer.Start(1);
    }

    public void Hide()
    {
        SignalLinkerGui.Close();

        foreach (LinkDrawer linkDrawer in links)
        {
            linkDrawer.Hide();
        }

        canvasGroup.alpha = 0f;
        canvasGroup.blocksRaycasts = false;

        rootCanvasGroup.alpha = 1;
        rootCanvasGroup.blocksRaycasts = true;

        // Restores normal object selection when link mode ends.
        ObjectSelectionManager.PreventSelection = false;

        enabled = false;
    }

    /// <summary>
    /// Leaves link mode by selecting the Paint tool instead of calling Hide directly. Hide runs
    /// through OnToolChanged if the toolbox raises OnCurrentToolChanged for this change.
    /// </summary>
    public void Close()
    {
        Toolbox.Instance.CurrentToolType = Toolbox.ToolType.Paint;
    }

    /// <summary>
    /// Empties the set without destroying the drawers' previews, and does nothing while the
    /// application is closing.
    /// </summary>
    public void Clear()
    {
        if (!ApplicationClosing)
        {
            Instance.links.Clear();
        }
    }

    /// <summary>
    /// A null endpoint adds nothing. With startActive the new line is shown and drawn at once.
    /// </summary>
    public void AddLink(SenderLink from, ReceiverLink to, bool startActive)
    {
        if (from == null || to == null)
        {
            return;
        }

        links.Add(LinkDrawer.CreateLine(from, to, startActive));
    }

    public void RemoveSender(SenderLink sender)
    {
        // Matches senders by reference, destroys each matching line's preview, and drops the line
        // from the set in the same pass. RemoveReceiver does the same for receivers.
        links.RemoveWhere(link =>
        {
            if (link.From != sender)
            {
                return false;
            }

            link.Destroy();
            return true;
        });
    }

    public void RemoveReceiver(ReceiverLink receiver)
    {
        links.RemoveWhere(link =>
        {
            if (link.To != receiver)
            {
                return false;
            }

            link.Destroy();
            return true;
        });
    }

    /// <summary>
    /// A null selection shows every line. Otherwise only lines whose sender is on the selected
    /// object stay visible, so lines that merely end on that object are hidden.
    /// </summary>
    public void SetSelected(GameObject selection)
    {
        foreach (LinkDrawer linkDrawer in links)
        {
            if (selection == null || linkDrawer.From.GameObject == selection)
            {
                linkDrawer.Show();
            }
            else
            {
                linkDrawer.Hide();
            }
        }
    }
}

/// <summary>
/// One drawn connection, backed by a SignalPreviewMenu spawned from the editor pool the first time
/// the line is shown.
/// </summary>
public class LinkDrawer
{
    public SenderLink From;
    public ReceiverLink To;

    private SignalPreviewMenu signalPreview;
    /// <summary>
    /// Set once the preview has been spawned and created, so later Show calls reuse the same
    /// preview.
    /// </summary>
    private bool init;

    public static LinkDrawer CreateLine(SenderLink from, ReceiverLink to, bool startActive)
    {
        var linkDrawer = new LinkDrawer
        {
            From = from,
            To = to
        };

        if (startActive)
        {
            linkDrawer.Show();
            linkDrawer.Draw();
        }

        return linkDrawer;
    }

    public void Show()
    {
        if (!init)
        {
            signalPreview = ComponentSingleton<EditorPoolManager>.Instance.Spawn(
                LinkCanvas.Instance.SignalPreviewPrefab,
                LinkCanvas.Instance.transform);
            signalPreview.Create(From, To);

            init = true;
        }

        signalPreview.Show(true);
    }

    public void Draw()
    {
        signalPreview.Draw();
    }

    public void Hide()
    {
        // This check makes Hide and Destroy do nothing before the first Show has spawned a
        // preview.
        if (signalPreview)
        {
            signalPreview.Show(false);
        }
    }

    public void Destroy()
    {
        if (signalPreview)
        {
            signalPreview.Destroy();
        }
    }
}

public class ReceiverLink : Link
{
    public SignalReceiver SignalReceiver;

    public void SetLink()
    {
        // Completes a pending link with this receiver's object, component type name and method
        // name. FinishLink does nothing unless a sender has started a link.
        SignalLinkerProxy.FinishLink(new SignalLink
        {
            ReceiverLink = this,
            Target = Component.gameObject,
            Component = Component.GetType().Name,
            Method = Name
        });
    }

    /// <summary>
    /// This is a plain method, not a Unity message, because Link is not a component;
    /// SignalReceiverLinker.OnDestroy calls it.
    /// </summary>
    public void OnDestroy()
    {
        LinkCanvas.Instance.RemoveReceiver(this);
    }
}

public class SenderLink : Link
{
    public SignalSender SignalSender;

    public void ShowLink()
    {
        // Registers OnSelectReceiver as the callback. The call is ignored if another link is
        // already in progress.
        SignalLinkerProxy.StartLink(OnSelectReceiver);
    }

    private void OnSelectReceiver(SignalLink link)
    {
        if (link == null || link.Target == null)
        {
            return;
        }

        // The receiver is placed halfway between the two objects; for example, positions (0,0,0)
        // and (4,2,0) give (2,1,0).
        Vector3 middle = (link.Target.transform.position + GameObject.transform.position) * 0.5f;

        // Only when the sender accepts the receiver is it stored on the receiver link and drawn
        // immediately.
        if (SignalSender.AddReceiver(link.Target, link.Component, link.Method, middle, out SignalReceiver receiver))
        {
            link.ReceiverLink.SignalReceiver = receiver;
            LinkCanvas.Instance.AddLink(this, link.ReceiverLink, true);
        }
    }

    /// <summary>
    /// Called from SignalSenderLinker.OnDestroy, not by Unity.
    /// </summary>
    public void OnDestroy()
    {
        LinkCanvas.Instance.RemoveSender(this);
    }
}
