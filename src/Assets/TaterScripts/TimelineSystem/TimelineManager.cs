/*
 * Acts as the singleton that manages timeline panels. It keeps one TimelineUi per
 * ITimelineContainer. OpenTimeline hides the main canvas, turns off the game GUI, and shows the
 * timeline canvas, reusing a panel or creating one. Closing or deleting the last panel restores
 * everything through Hide. It also builds timeline items by reflection from the types discovered
 * in OnCreate, which feed the add-item menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class TimelineManager : ComponentSingleton<TimelineManager>
{
    [SerializeField]
    private CanvasGroup mainCanvas;
    /// <summary>
    /// timeUnit is the width per unit of item Duration. timeUnitOffset is the fixed width added to
    /// every block, and also its minimum width.
    /// </summary>
    [SerializeField]
    private int timeUnit;
    [SerializeField]
    private int timeUnitOffset;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private RectTransform timelineContainer;
    [SerializeField]
    private RectTransform itemEditorContainer;
    [SerializeField]
    private TimelineUi timelineUiPrefab;
    [SerializeField]
    private TimelineContextMenu timelineMenu;
    private readonly Dictionary<ITimelineContainer, TimelineUi> openedTimelines = new Dictionary<ITimelineContainer, TimelineUi>();
    private List<Type> itemMenus = new List<Type>();

    public RectTransform ItemEditorContainer => itemEditorContainer;

    public void OpenTimelineMenu(TimelineUi ui, RectTransform container)
    {
        timelineMenu.Open(ui, container);
    }

    public void CloseTimelineMenu()
    {
        timelineMenu.Close();
    }

    public int TimeUnit => timeUnit;

    public int TimeUnitOffset => timeUnitOffset;

    public List<Type> ItemMenus => itemMenus;

    protected override void OnCreate()
    {
        canvas.enabled = false;
        // The list of ITimelineItem implementations returned by Utils.GetImplementingInterface
        // becomes the add-item menu.
        itemMenus = Utils.GetImplementingInterface<ITimelineItem>(true, true).ToList();
    }

    public ITimelineItem CreateItem(Type type)
    {
        // Types that do not implement ITimelineItem give null. Activator.CreateInstance needs a
        // public parameterless constructor.
        if (typeof(ITimelineItem).IsAssignableFrom(type))
        {
            var item = (ITimelineItem)Activator.CreateInstance(type);
            item.OnCreate();

            return item;
        }

        return null;
    }

    public void Hide()
    {
        // This undoes the canvas and GUI changes made by OpenTimeline.
        mainCanvas.alpha = 1;
        mainCanvas.blocksRaycasts = true;
        canvas.enabled = false;
        GameConf.GuiEnabled = true;
    }

    public TimelineUi OpenTimeline(ITimelineContainer items)
    {
        mainCanvas.alpha = 0;
        mainCanvas.blocksRaycasts = false;
        // Stale panels are removed before the lookup, so a container is never matched to a
        // destroyed panel.
        CleanupTimelines();

        GameConf.GuiEnabled = false;
        canvas.enabled = true;

        TimelineUi ui;
        // The first open of a container creates and fills its panel. Later opens reuse that panel
        // with its blocks as they are, and Initialize only refreshes the title.
        if (!openedTimelines.ContainsKey(items))
        {
            ui = Instantiate(timelineUiPrefab);
            var transform = ui.transform as RectTransform;
            transform.SetParent(timelineContainer);
            transform.localScale = Vector3.one;

            openedTimelines.Add(items, ui);
            ui.SetItems(items);
        }
        else
        {
            ui = openedTimelines[items];
        }

        ui.Initialize();
        return ui;
    }

    public void CloseTimeline(ITimelineContainer items)
    {
        if (openedTimelines.TryGetValue(items, out var timeline))
        {
            openedTimelines.Remove(items);
            // Closing destroys only the panel. DeleteTimeline below also removes every item from
            // the container.
            timeline.Destroy();
        }

        if (openedTimelines.Count == 0)
        {
            Hide();
        }
    }

    public void DeleteTimeline(ITimelineContainer items)
    {
        if (openedTimelines.TryGetValue(items, out var timeline))
        {
            openedTimelines.Remove(items);
            timeline.DeleteAndDestroy();
        }

        if (openedTimelines.Count == 0)
        {
            Hide();
        }
    }

    private void CleanupTimelines()
    {
        var toRemove = new List<ITimelineContainer>();

        foreach (var timeline in openedTimelines)
        {
            // A container with a null Parent is treated as detached, and its panel is destroyed at
            // once. Keys are removed after the loop because the dictionary cannot change while
            // being enumerated.
            if (timeline.Key.Parent == null)
            {
                toRemove.Add(timeline.Key);
                DestroyImmediate(timeline.Value.gameObject);
            }
        }

        foreach (var container in toRemove)
        {
            openedTimelines.Remove(container);
        }
    }
}
