// Stand-in for UIWidgets: TreeNode<TItem>, a node of a tree view holding an item and its child nodes.
using System.Collections.Generic;

namespace UIWidgets
{
    public class TreeNode<TItem>
    {
        private ObservableList<TreeNode<TItem>> nodes;

        public TreeNode(TItem item, ObservableList<TreeNode<TItem>> nodes = null, bool isExpanded = false, bool isVisible = true)
        {
            Item = item;
            Nodes = nodes;
            IsExpanded = isExpanded;
            IsVisible = isVisible;
        }

        public TItem Item { get; set; }
        public bool IsExpanded { get; set; }
        public bool IsVisible { get; set; }
        public TreeNode<TItem> Parent { get; private set; }

        public ObservableList<TreeNode<TItem>> Nodes
        {
            get { return nodes; }
            set
            {
                if (nodes != null)
                {
                    nodes.OnChange -= AdoptChildren;
                }
                nodes = value;
                if (nodes != null)
                {
                    nodes.OnChange += AdoptChildren;
                    AdoptChildren();
                }
            }
        }

        public List<TreeNode<TItem>> Path
        {
            get
            {
                var path = new List<TreeNode<TItem>>();
                for (TreeNode<TItem> node = Parent; node != null && node.Parent != null; node = node.Parent)
                {
                    path.Add(node);
                }
                return path;
            }
        }

        private void AdoptChildren()
        {
            foreach (TreeNode<TItem> child in nodes)
            {
                if (child != null)
                {
                    child.Parent = this;
                }
            }
        }
    }
}
