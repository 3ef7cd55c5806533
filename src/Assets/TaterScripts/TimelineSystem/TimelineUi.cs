/*
 * Shows one timeline panel bound to an ITimelineContainer. SetItems clears the existing blocks and
 * creates one TimelineItemUi per item in the container. CreateItem builds a new item through
 * TimelineManager, adds its block, and registers it with the container. Close and Delete go
 * through TimelineManager, which calls back into Destroy or DeleteAndDestroy. Resize events from
 * the blocks can shift the scrolled content.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TimelineUi : BaseComponent
{
    public ITimelineContainer ItemsContainer => itemsContainer;

    [SerializeField]
    private RectTransform container;
    [SerializeField]
    private RectTransform contextMenuContainer;
    [SerializeField]
    private Text title;
    [SerializeField]
    private TimelineItemUi itemUiPrefab;

    private ITimelineContainer itemsContainer;

    public void Initialize()
    {
        title.text = itemsContainer.Name;
    }

    public void CreateItem(Type type)
    {
        var item = ComponentSingleton<TimelineManager>.Instance.CreateItem(type);
        if (item != null)
        {
            CreateItem(item);
        }
    }

    public void OpenItemMenu()
    {
        ComponentSingleton<TimelineManager>.Instance.OpenTimelineMenu(this, contextMenuContainer);
    }

    public void OpenSettings()
    {
        itemsContainer.Settings.OpenEditor();
    }

    public void Close()
    {
        ComponentSingleton<TimelineManager>.Instance.CloseTimeline(ItemsContainer);
    }

    public void Delete()
    {
        ComponentSingleton<TimelineManager>.Instance.DeleteTimeline(ItemsContainer);
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void DeleteAndDestroy()
    {
        // ToList takes a snapshot, so removing items does not change the collection being
        // enumerated.
        foreach (var item in itemsContainer.TimelineItems.ToList())
        {
            itemsContainer.RemoveFromTimeline(item);
        }

        Destroy();
    }

    public TimelineItemUi SetItem(ITimelineItem item)
    {
        var uiItem = Instantiate(itemUiPrefab);

        var transform = uiItem.transform as RectTransform;
        transform.SetParent(container);
        transform.localScale = Vector3.one;

        var resizePanel = transform.GetComponentInChildren<ResizePanel>();
        // Every block's resize handle reports to OnElementResized.
        resizePanel.OnResize.AddListener(OnElementResized);

        uiItem.Setup(this, item);
        return uiItem;
    }

    private void CreateItem(ITimelineItem item)
    {
        var uiItem = SetItem(item);
        // Only new items are added to the container here. Blocks built by SetItems are for items
        // the container already holds.
        uiItem.Initialize(itemsContainer);
    }

    public void OnElementResized(Vector2 moved)
    {
        // moved is old size minus new size, so a positive x means a block shrank. When the content
        // is scrolled left, it shifts right by that amount, and the vertical change is ignored.
        // For example, an x of -120 with a shrink of 30 gives -90.
        if (container.anchoredPosition.x < 0 && moved.x > 0)
        {
            moved.y = 0;
            container.anchoredPosition += moved;
        }
    }

    public void SetItems(ITimelineContainer newItems)
    {
        // A snapshot list is used because the children are destroyed while iterating.
        // DestroyImmediate makes sure they are gone before the new blocks are parented.
        foreach (RectTransform child in container.Cast<RectTransform>().ToList())
        {
            DestroyImmediate(child.gameObject);
        }

        itemsContainer = newItems;

        foreach (var item in itemsContainer.TimelineItems)
        {
            SetItem(item);
        }
    }

    public void ItemMoved(TimelineItemUi timelineItemUi, int currentIndex, int newIndex)
    {
        // A move to an invalid index is ignored, and only the container is reordered here.
        if (itemsContainer.IsIndexValid(newIndex))
        {
            itemsContainer.MoveInTimeline(currentIndex, newIndex);
        }
    }

    public void RemoveItem(ITimelineItem item)
    {
        itemsContainer.RemoveFromTimeline(item);
    }
}
