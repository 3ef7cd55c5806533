// Stand-in for UIWidgets: TreeView, a tree of nodes with a selected node and selection events (state only).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UIWidgets
{
    [Serializable]
    public class NodeEvent : UnityEvent<TreeNode<TreeViewItem>>
    {
    }

    public class TreeView : MonoBehaviour
    {
        public NodeEvent NodeSelected = new NodeEvent();
        public NodeEvent NodeDeselected = new NodeEvent();

        private readonly TreeNode<TreeViewItem> root = new TreeNode<TreeViewItem>(null, new ObservableList<TreeNode<TreeViewItem>>(), true);

        public ObservableList<TreeNode<TreeViewItem>> Nodes
        {
            get { return root.Nodes; }
        }

        public TreeNode<TreeViewItem> SelectedNode { get; private set; }

        public void Select(TreeNode<TreeViewItem> node)
        {
            if (node == SelectedNode)
            {
                return;
            }
            DeselectCurrent();
            SelectedNode = node;
            if (node != null)
            {
                NodeSelected.Invoke(node);
            }
        }

        public void DeselectCurrent()
        {
            TreeNode<TreeViewItem> node = SelectedNode;
            if (node == null)
            {
                return;
            }
            SelectedNode = null;
            NodeDeselected.Invoke(node);
        }

        public void Clear()
        {
            DeselectCurrent();
            Nodes.Clear();
        }

        public int GetItemsCount()
        {
            return CountVisible(Nodes);
        }

        public void Refresh()
        {
            if (SelectedNode != null && !IsInTree(SelectedNode))
            {
                SelectedNode = null;
            }
        }

        private static int CountVisible(ObservableList<TreeNode<TreeViewItem>> nodes)
        {
            int count = 0;
            if (nodes == null)
            {
                return count;
            }
            foreach (TreeNode<TreeViewItem> node in nodes)
            {
                if (node == null || !node.IsVisible)
                {
                    continue;
                }
                count++;
                if (node.IsExpanded)
                {
                    count += CountVisible(node.Nodes);
                }
            }
            return count;
        }

        private bool IsInTree(TreeNode<TreeViewItem> node)
        {
            TreeNode<TreeViewItem> current = node;
            while (current.Parent != null)
            {
                if (current.Parent.Nodes == null || !current.Parent.Nodes.Contains(current))
                {
                    return false;
                }
                current = current.Parent;
            }
            return current == root;
        }
    }
}
