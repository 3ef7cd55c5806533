/*
 * Immediate-mode combo box. Show, called on each GUI pass, draws a title, a button with the
 * current name and, while open, a popup window listing the names not in ignoredNames. A pick made
 * in the popup is stored in currentIndex and flagged, so the next Show returns it instead of the
 * caller's index or name. Holding any mouse button outside the list area during a repaint closes
 * the popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComboBoxGui
{
    public bool IsOpen;

    private string title;
    private int id;
    private int currentIndex;
    private bool clicked;

    private List<string> names;
    private readonly List<string> ignoredNames;

    private Rect winRect;
    private Vector2 screenPos;
    private Vector2 scroll;
    private Rect contentRect = new Rect(0, 0, 0, 0);

    public ComboBoxGui(string id, string title, List<string> names, List<string> ignoredNames)
    {
        this.names = names;
        this.ignoredNames = ignoredNames;
        // The popup window id is the hash of the string id.
        this.id = id.GetHashCode();
        this.title = title;
    }

    public int Show(string name, List<string> nameList, int index)
    {
        names = nameList;
        return Show(name, index);
    }

    public int Show(string name, int? index = null)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(title);

        if (names.Count == 0)
        {
            GUI.enabled = false;
            GUILayout.Button("Empty");
            GUI.enabled = true;
            IsOpen = false;

            GUILayout.EndHorizontal();
            return 0;
        }

        if (!names.IsIndexValid(currentIndex))
        {
            currentIndex = 0;
        }

        if (!clicked)
        {
            if (index != null)
            {
                if (index >= 0)
                {
                    name = names[index.Value];
                }
            }
            else if (name != null)
            {
                index = names.IndexOf(name);
            }
            else
            {
                // With neither an index nor a name, the button is not drawn and 0 is returned.
                GUILayout.EndHorizontal();
                return 0;
            }

            currentIndex = index.Value;
        }
        else
        {
            // The caller's arguments are skipped on this one pass after a pick, so the picked
            // index is returned.
            clicked = false;
        }

        if (GUILayout.Button(name))
            IsOpen = !IsOpen;

        GUILayout.EndHorizontal();

        if (Event.current.type == EventType.Repaint)
        {
            winRect = GUILayoutUtility.GetLastRect();
            screenPos = GUIUtility.GUIToScreenPoint(new Vector2(winRect.x, winRect.y));
            contentRect.x = 0;
            contentRect.y = 0;
            // Height covers the visible rows at 20 units each: 4 names with 1 ignored give 3 * 20
            // + 7.5 = 67.5. The window is capped at 207.5, which is ten rows, and the scroll view
            // reaches the rest.
            contentRect.height = (names.Count - ignoredNames.Count) * 20 + 7.5F;
            winRect.height = Mathf.Min(contentRect.height, 207.5F);

            var listRect = winRect;
            // The popup is drawn 20 units below the recorded rect, so the hit test is shifted to
            // match.
            listRect.y += 20;

            if (!listRect.Contains(Event.current.mousePosition))
            {
                if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
                {
                    IsOpen = false;
                }
            }
        }

        if (IsOpen)
        {
            GUI.Window(id, new Rect(screenPos.x, screenPos.y + 20, winRect.width, winRect.height), DrawList, "");
        }

        return currentIndex;
    }

    private void DrawList(int windowId)
    {
        GUI.skin = UiHelper.Skin;

        var viewRect = new Rect(0, 0, winRect.width, winRect.height);
        scroll = GUI.BeginScrollView(viewRect, scroll, contentRect);

        var buttonRect = new Rect(5, 5, winRect.width - 10, 18);

        for (var i = 0; i < names.Count; i++)
        {
            var buttonItem = names[i];

            if (ignoredNames.Contains(buttonItem))
            {
                continue;
            }

            if (GUI.Button(buttonRect, buttonItem))
            {
                // i also counts ignored names, so the result indexes the full names list.
                currentIndex = i;
                IsOpen = false;
                clicked = true;
            }

            buttonRect.y += 20;
        }

        GUI.EndScrollView();
    }
}
