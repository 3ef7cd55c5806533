/*
 * Lets a panel inside a layout be dragged within its parent and dropped at a new sibling position.
 * While it is dragged, the panel leaves the layout and an empty placeholder holds its place. On
 * release it takes the index of overlapped siblings, the placeholder is destroyed, and onDragEnd
 * reports the final index.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragPanel : BaseComponent, IPointerDownHandler, IEventSystemHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
	[Serializable]
	private class Events
	{
		public IntEvent onDragStart;

		public IntEvent onDragEnd;
	}

	[SerializeField]
	private RectTransform panel;

	[SerializeField]
	private RectTransform emptyPanelPrefab;

	[SerializeField]
	private LayoutElement layout;

	[SerializeField]
	private Events events;

	private RectTransform parent;

	private RectTransform emptyPanel;

	private Vector2 originalLocalPointerPosition;

	private Vector3 originalPanelLocalPosition;

	private bool dragging;

	public void Start()
	{
		parent = panel.parent as RectTransform;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Records the start positions of the panel and the pointer, both in the parent's local
		// space, so OnDrag can move the panel by the pointer's offset.
		originalPanelLocalPosition = panel.localPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, eventData.position, eventData.pressEventCamera, out originalLocalPointerPosition);
	}

	public void OnDrag(PointerEventData data)
	{
		if (panel == null || parent == null)
		{
			return;
		}
		layout.ignoreLayout = true;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, data.position, data.pressEventCamera, out var localPoint))
		{
			Vector3 vector = localPoint - originalLocalPointerPosition;
			panel.localPosition = originalPanelLocalPosition + vector;
		}
		dragging = true;
		ClampToWindow();
		if (emptyPanel == null)
		{
			emptyPanel = UnityEngine.Object.Instantiate(emptyPanelPrefab);
			emptyPanel.SetParent(parent);
			emptyPanel.localScale = Vector3.one;
			emptyPanel.SetSiblingIndex(panel.GetSiblingIndex());
			emptyPanel.sizeDelta = panel.sizeDelta;
			emptyPanel.anchoredPosition = panel.anchoredPosition;
			emptyPanel.GetComponent<LayoutElement>().preferredWidth = panel.sizeDelta.x;
		}
	}

	private void ClampToWindow()
	{
		Vector3 localPosition = panel.localPosition;
		// Keeps the panel's rect inside the parent's. With a parent from -400,-300 to 400,300 and
		// a panel from -50,-20 to 50,20, x stays within -350 to 350 and y within -280 to 280.
		Vector3 vector = parent.rect.min - panel.rect.min;
		Vector3 vector2 = parent.rect.max - panel.rect.max;
		localPosition.x = Mathf.Clamp(panel.localPosition.x, vector.x, vector2.x);
		localPosition.y = Mathf.Clamp(panel.localPosition.y, vector.y, vector2.y);
		panel.localPosition = localPosition;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		events.onDragStart.Invoke(panel.GetSiblingIndex());
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (dragging)
		{
			foreach (RectTransform item in parent)
			{
				if (item.parent == parent && !(item == panel) && panel.Overlaps(item))
				{
					// A panel right of or level with the overlapped sibling takes its index; a
					// panel to its left goes one index before it, never below 0. Later matches in
					// the loop override earlier ones.
					if (panel.anchoredPosition.x >= item.anchoredPosition.x)
					{
						panel.SetSiblingIndex(item.GetSiblingIndex());
					}
					else
					{
						panel.SetSiblingIndex(Mathf.Max(item.GetSiblingIndex() - 1, 0));
					}
				}
			}
		}
		// Destroyed immediately so the placeholder no longer counts among the siblings when the
		// final index is read.
		UnityEngine.Object.DestroyImmediate(emptyPanel.gameObject);
		layout.ignoreLayout = false;
		dragging = false;
		events.onDragEnd.Invoke(panel.GetSiblingIndex());
	}
}
