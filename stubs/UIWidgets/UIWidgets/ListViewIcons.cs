// Stand-in for UIWidgets: ListViewIcons, a selectable list of entries with an icon and a name.
using System;
using UnityEngine;

namespace UIWidgets
{
    [Serializable]
    public class ListViewIconsItemDescription
    {
        public Sprite Icon;
        public string Name;
        public object Data;
    }

    public class ListViewIconsItemComponent : ListViewItem
    {
        public ListViewIconsItemDescription Item;
    }

    public class ListViewIcons : ListViewCustom<ListViewIconsItemDescription>
    {
    }
}
