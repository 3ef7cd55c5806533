/*
 * Represents one entry of the timeline add-item menu. Initialize stores an item type and shows its
 * name with "Patrol" removed. Open binds the entry to a timeline, and CreateItem asks that
 * timeline to build the type and then closes the menu, so Open must come before CreateItem.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimelineContextItem : BaseComponent
{
    [SerializeField]
    private Text text;

    private Type itemType;
    private TimelineUi timelineUi;

    public void Initialize(Type type)
    {
        itemType = type;
        text.text = type.Name.Replace("Patrol", "");
    }

    public void Open(TimelineUi ui)
    {
        timelineUi = ui;
    }

    public void CreateItem()
    {
        timelineUi.CreateItem(itemType);
        ComponentSingleton<TimelineManager>.Instance.CloseTimelineMenu();
    }
}
