/*
 * Represents one block in a timeline row for an ITimelineItem. The block's width is TimeUnitOffset
 * + Duration × TimeUnit, and a resize converts the width back into Duration. Drag start and end
 * indices are forwarded to TimelineUi.ItemMoved. Setup(timeline, item) must run before any other
 * member, since they all use Item or Timeline.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimelineItemUi : BaseComponent
{
    public TimelineUi Timeline { get; private set; }
    public ITimelineItem Item { get; private set; }

    [SerializeField]
    private Text title;
    [SerializeField]
    private Text duration;
    [SerializeField]
    private Button editButton;
    [SerializeField]
    private LayoutElement layout;
    [SerializeField]
    private ResizePanel resizer;
    private int dragIndex = -1;

    public void Initialize(ITimelineContainer itemsContainer)
    {
        // This path is for new items: the item is added to the container, initialised, and then
        // drawn. Items that already exist use only Setup.
        itemsContainer.AddToTimeline(Item);
        Item.Initiliaze(itemsContainer);
        Setup();
    }

    public void Edit()
    {
        Item.OpenEditor();
    }

    public void Setup(TimelineUi timeline, ITimelineItem item)
    {
        Timeline = timeline;
        Item = item;
        // OnChange is assigned, not added to, so the item redraws this block whenever it reports a
        // change.
        Item.OnChange = OnItemUpdate;
        Setup();
    }

    public void Setup()
    {

        // For example, an offset of 40, a unit of 20 and a Duration of 3 give a width of 100.
        layout.preferredWidth = ComponentSingleton<TimelineManager>.Instance.TimeUnitOffset + (Item.Duration * ComponentSingleton<TimelineManager>.Instance.TimeUnit);
        layout.minWidth = ComponentSingleton<TimelineManager>.Instance.TimeUnitOffset;

        title.text = Item.Name;
        resizer.Resizable = Item.Resizable;
        // Items that cannot be resized show no duration text.
        duration.text = Item.Resizable ? Timer.FormatSeconds(Item.Duration) : "";
    }

    private void OnItemUpdate()
    {
        Setup();
    }

    public void OnResized(Vector2 size)
    {
        // This is the inverse of the width formula and reads the width that ResizePanel wrote, not
        // the argument. With an offset of 40 and a unit of 20, a width of 100 gives (100 - 40) /
        // 20 = 3. Any width below the offset gives 0.
        Item.Duration = Mathf.Max((layout.preferredWidth - ComponentSingleton<TimelineManager>.Instance.TimeUnitOffset) / ComponentSingleton<TimelineManager>.Instance.TimeUnit, 0);
        duration.text = Timer.FormatSeconds(Item.Duration);
    }

    public void OnDragStart(int index)
    {
        // A dragIndex of -1 means no drag is in progress. The edit button stays disabled until the
        // drag ends.
        dragIndex = index;
        editButton.interactable = false;
    }

    public void OnDragEnd(int index)
    {
        Timeline.ItemMoved(this, dragIndex, index);
        dragIndex = -1;
        editButton.interactable = true;
    }

    public void Remove()
    {
        Timeline.RemoveItem(Item);
        // DestroyImmediate removes the block at once, not at the end of the frame.
        DestroyImmediate(gameObject);
    }
}
