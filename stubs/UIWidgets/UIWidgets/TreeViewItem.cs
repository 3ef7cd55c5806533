// Stand-in for UIWidgets: TreeViewItem, what a tree node shows (name, icon) and the data it carries.
using UnityEngine;

namespace UIWidgets
{
    public class TreeViewItem
    {
        public TreeViewItem(string name, Sprite icon = null)
        {
            Name = name;
            Icon = icon;
        }

        public string Name { get; set; }
        public Sprite Icon { get; set; }
        public object Data { get; set; }
    }
}
