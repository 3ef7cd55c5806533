/*
 * Drives a per-element popup list in the level editor for wiring signals between components. Show
 * records a receiver linker and/or sender linker, then picks a mode, a title and an icon.
 * Switching the button on builds a list of pooled section headers and buttons, showing senders or
 * receivers depending on whether SignalLinkerProxy reports a link in progress. Picking a sender
 * starts a shared line preview that follows the mouse in Update until a receiver button hides it
 * or a right click cancels the link. Every spawned item is tracked so CloseMenu can return it to
 * the pool.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using SOLVAZO.LevelEditor;

public class SignalLinkerMenu : BaseComponent
{
    /// <summary>
    /// Mode set by Show; it selects the icon and decides which list OpenMenu builds.
    /// </summary>
    private enum SignalType
    {
        Sender, Receiver, SenderAndReceiver
    }

    [SerializeField]
    [ReadOnly]
    private SignalType signalType;

    [SerializeField]
    private TextMeshProUGUI title = default;

    [SerializeField]
    private Image icon = default;

    [SerializeField]
    private RectTransform listContainer = default;

    [SerializeField]
    private VerticalLayoutGroup listLayout = default;

    [SerializeField]
    private Toggle button = default;

    [SerializeField]
    private Toggle visibilityToggle = default;

    [SerializeField]
    private GameObject sectionPrefab = default;

    [SerializeField]
    private Button buttonPrefab = default;

    [SerializeField]
    private SignalTypeSprite sprites = default;

    [SerializeField]
    private Canvas listCanvas = default;

    private SignalReceiverLinker receiverLinker;
    private SignalSenderLinker senderLinker;
    /// <summary>
    /// Pooled headers and buttons of the open list; CloseMenu despawns them and empties this list.
    /// </summary>
    private readonly List<UnityEngine.Transform> spawnedItems = new List<UnityEngine.Transform>();

    /// <summary>
    /// Listeners are cleared before adding so that calling this again does not register OpenMenu or
    /// SetVisible twice. Both toggles join the shared LinkCanvas toggle group, so turning one on
    /// can turn another off, which sends false to its handler.
    /// </summary>
    protected override void OnCreate()
    {
        button.onValueChanged.RemoveAllListeners();
        button.onValueChanged.AddListener(OpenMenu);

        visibilityToggle.onValueChanged.RemoveAllListeners();
        visibilityToggle.onValueChanged.AddListener(SetVisible);

        button.group = LinkCanvas.Instance.ToggleGroup;
        visibilityToggle.group = LinkCanvas.Instance.ToggleGroup;

        // overrideSorting lets the list canvas use its own sort order instead of inheriting its
        // parent canvas's.
        listCanvas.worldCamera = CameraManager.Instance.UiCamera;
        listCanvas.overrideSorting = true;
    }

    /// <summary>
    /// Example: a receiver with two methods and a sender with no signals gives Receiver mode and
    /// the receiver's title. If neither has entries, signalType and the title keep their previous
    /// values.
    /// </summary>
    public void Show(SignalReceiverLinker receiver, SignalSenderLinker sender)
    {
        receiverLinker = receiver;
        senderLinker = sender;

        bool hasReceiver = receiver != null && receiver.Methods.Count > 0;
        bool hasSender = sender != null && sender.Signals.Count > 0;

        if (hasReceiver && hasSender)
        {
            signalType = SignalType.SenderAndReceiver;
            title.text = sender.ElementTitle;
        }
        else if (hasReceiver)
        {
            signalType = SignalType.Receiver;
            title.text = receiver.ElementTitle;
        }
        else if (hasSender)
        {
            signalType = SignalType.Sender;
            title.text = sender.ElementTitle;
        }

        // The visibility toggle appears only for senders, because SetVisible reads senderLinker.
        visibilityToggle.gameObject.SetActive(hasSender);
        icon.sprite = sprites[signalType];
    }

    /// <summary>
    /// Guards against rebuilding while open: a false value, or a second true while already open,
    /// goes to CloseMenu instead.
    /// </summary>
    private bool isOpen = false;
    private void OpenMenu(bool value)
    {
        if (value && !isOpen)
        {
            isOpen = true;
            // If the mode does not fit the current linking state, nothing is spawned, but isOpen
            // still stays true until the next close.
            switch (signalType)
            {
                case SignalType.Sender:
                    // Only open sender if not linking is on
                    if (!SignalLinkerProxy.IsLinking)
                    {
                        ShowSenders();
                    }
                    break;

                case SignalType.Receiver:
                    // Only open receiver if linking is on
                    if (SignalLinkerProxy.IsLinking)
                    {
                        ShowReceivers();
                    }
                    break;

                case SignalType.SenderAndReceiver:
                    if (SignalLinkerProxy.IsLinking)
                    {
                        ShowReceivers();
                    }
                    else
                    {
                        ShowSenders();
                    }
                    break;
            }

            // Rebuilds the layout now, so the items spawned above are arranged this frame rather
            // than at the next layout pass.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(listLayout.transform as RectTransform);
        }
        else
        {
            CloseMenu();
        }
    }

    private void SetVisible(bool vis)
    {
        // Selects the sender's GameObject on LinkCanvas when on, and clears the selection with
        // null when off.
        LinkCanvas.Instance.SetSelected(vis ? senderLinker.gameObject : null);
    }

    /// <summary>
    /// Shared exit path for the toggle, both button kinds and a right click; it resets isOpen and
    /// asks LinkCanvas to redraw.
    /// </summary>
    private void CloseMenu()
    {
        isOpen = false;
        foreach (UnityEngine.Transform item in spawnedItems)
        {
            EditorPoolManager.Instance.Despawn(item);
        }
        spawnedItems.Clear();
        LinkCanvas.Instance.ForceDraw();
    }

    private void ShowReceivers()
    {
        if (receiverLinker == null)
        {
            return;
        }

        // One header per component key, followed by a button for each ReceiverLink in that
        // component's entry.
        foreach (var entry in receiverLinker.Methods)
        {
            AddSection(entry.Key, "Receivers");
            foreach (var methodEntry in entry.Value)
            {
                AddReceiverButton(methodEntry.Value);
            }
        }
    }

    private void ShowSenders()
    {
        if (senderLinker == null)
        {
            return;
        }

        foreach (var entry in senderLinker.Signals)
        {
            AddSection(entry.Key, "Senders");
            foreach (var sender in entry.Value)
            {
                AddSenderButton(sender);
            }
        }
    }

    /// <summary>
    /// The label is the component's type name, replaced by EditorVisibility.CustomName when that is
    /// set, followed by the type word, for example "Door Receivers".
    /// </summary>
    private void AddSection(BaseComponent component, string type)
    {
        var go = EditorPoolManager.Instance.Spawn(sectionPrefab, listContainer);
        go.localScale = sectionPrefab.transform.localScale;
        // Items start at the menu's own position and copy the prefab's scale; the layout group
        // then arranges them inside listContainer.
        go.position = transform.position;

        var txt = go.GetComponentInChildren<TextMeshProUGUI>();
        string name = component.GetType().Name;
        if (component.EditorVisibility && !component.EditorVisibility.CustomName.IsNullOrEmpty())
        {
            name = component.EditorVisibility.CustomName;
        }
        txt.text = name + " " + type;
        spawnedItems.Add(go);
    }

    private void AddSenderButton(SenderLink sender)
    {
        var btn = EditorPoolManager.Instance.Spawn(buttonPrefab, listContainer);
        btn.transform.localScale = buttonPrefab.transform.localScale;
        btn.transform.position = transform.position;

        btn.GetComponentInChildren<TextMeshProUGUI>().text = sender.Title;
        // Pooled buttons are cleared of earlier handlers. On click, the link is shown first, then
        // the menu closes, and then the preview line starts at this menu.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(sender.ShowLink);
        btn.onClick.AddListener(CloseMenu);
        btn.onClick.AddListener(ShowLinkPreview);

        spawnedItems.Add(btn.transform);
    }

    private void AddReceiverButton(ReceiverLink receiver)
    {
        var btn = EditorPoolManager.Instance.Spawn(buttonPrefab, listContainer);
        btn.transform.localScale = buttonPrefab.transform.localScale;
        btn.transform.position = transform.position;

        btn.GetComponentInChildren<TextMeshProUGUI>().text = receiver.Title;
        btn.onClick.RemoveAllListeners();
        // Setting the link ends the pick, so the menu closes and the shared preview is hidden.
        btn.onClick.AddListener(receiver.SetLink);
        btn.onClick.AddListener(CloseMenu);
        btn.onClick.AddListener(HideLinkPreview);

        spawnedItems.Add(btn.transform);
    }

    /// <summary>
    /// Static, so all menus share a single preview line. It is created on the first sender click
    /// and reused afterwards, with only its start point moved.
    /// </summary>
    private static VectorLine linkPreview = null;
    private void ShowLinkPreview()
    {
        if (linkPreview == null)
        {
            linkPreview = VectorLine.SetLine3D(Color.white, new Vector3[2]);
            linkPreview.layer = gameObject.layer;
        }

        linkPreview.points3[0] = transform.position;
        linkPreview.active = true;
    }

    private void HideLinkPreview()
    {
        if (linkPreview != null)
        {
            linkPreview.active = false;
        }
    }

    /// <summary>
    /// Runs while the preview is active: the end point follows the mouse through the main camera,
    /// and a right click closes the menu, hides the line and cancels the link. Because the line is
    /// static, every menu instance runs this check.
    /// </summary>
    private void Update()
    {
        if (linkPreview != null && linkPreview.active)
        {
            linkPreview.points3[1] = CameraManager.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition);
            linkPreview.Draw3D();
            if (Input.GetMouseButtonDown(1))
            {
                CloseMenu();
                HideLinkPreview();
                SignalLinkerProxy.CancelLink();
            }
        }
    }

    /// <summary>
    /// Frees the shared line; the null check in ShowLinkPreview then creates a new one on the next
    /// sender click.
    /// </summary>
    public static void DestroyLinkPreview()
    {
        if (linkPreview != null)
        {
            VectorLine.Destroy(ref linkPreview);
        }
    }

    /// <summary>
    /// Serialized map from mode to icon; the comparer is set after deserializing so enum keys are
    /// matched by SignalTypeComparer.
    /// </summary>
    [System.Serializable]
    private class SignalTypeSprite : UnityDictionary<SignalType, Sprite>
    {
        protected override void OnDeserialize()
        {
            SetComparer(SignalTypeComparer.Instance);
        }
    }

    /// <summary>
    /// Equality is by enum value, and the hash is the underlying int, for example Receiver gives 1.
    /// </summary>
    private class SignalTypeComparer : IEqualityComparer<SignalType>
    {
        private static SignalTypeComparer instance
        {
            get;
            set;
        }

        public static SignalTypeComparer Instance
        {
            get
            {
                if (SignalTypeComparer.instance == null)
                {
                    SignalTypeComparer.instance = new SignalTypeComparer();
                }
                return SignalTypeComparer.instance;
            }
        }

        public bool Equals(SignalType x, SignalType y)
        {
            return x == y;
        }

        public int GetHashCode(SignalType type)
        {
            return (int)type;
        }
    }
}
