// Stand-in for UIWidgets: TreeViewComponent, the component showing one node of a tree view.
namespace UIWidgets
{
    public class TreeViewComponent : ListViewItem
    {
        public TreeNode<TreeViewItem> Node { get; protected set; }
        public int Depth { get; protected set; }

        protected virtual void Start()
        {
        }

        public virtual void SetData(TreeNode<TreeViewItem> node, int depth)
        {
            Node = node;
            Depth = depth;
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
