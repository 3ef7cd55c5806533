/*
 * Builds one menu entry per TimelineManager.ItemMenus type at Start and then hides itself. Open
 * binds every entry to the given timeline, moves the menu into the given container and shows it.
 * Close puts the menu back under its previous parent and hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class TimelineContextMenu : BaseComponent
{
    [SerializeField]
    private RectTransform itemContainer;
    [SerializeField]
    private TimelineContextItem itemPrefab;

    private readonly List<TimelineContextItem> items = new List<TimelineContextItem>();
    private Transform defaultParent;

    void Start()
    {
        foreach (var item in ComponentSingleton<TimelineManager>.Instance.ItemMenus)
        {
            var uiItem = Instantiate(itemPrefab);
            uiItem.transform.SetParent(itemContainer);
            // The scale is reset to one after reparenting, because SetParent keeps the world
            // transform.
            uiItem.transform.localScale = Vector3.one;

            uiItem.Initialize(item);
            items.Add(uiItem);
        }

        gameObject.SetActive(false);
    }

    public void Open(TimelineUi ui, RectTransform container)
    {
        foreach (var item in items)
        {
            item.Open(ui);
        }

        var rectTransform = transform as RectTransform;
        // The parent is remembered so that Close can return the menu there.
        defaultParent = rectTransform.parent;
        rectTransform.SetParent(container);
        // Zero offsets make the menu's rect match its anchor rectangle inside the new container.
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        this.transform.SetParent(defaultParent);
        gameObject.SetActive(false);
    }
}
