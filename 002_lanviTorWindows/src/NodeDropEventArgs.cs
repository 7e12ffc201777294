/*
 * Drop event data that adds the array of dropped tree nodes to the target node, index and effect
 * it passes to its TreeViewDropEventArgs base; the target may be null.
 */
using lanviTor.Infrastructure.Annotations;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    public class NodeDropEventArgs : TreeViewDropEventArgs
    {
        [NotNull]
        public TreeNode[] DroppedNodes { get; private set; }

        public NodeDropEventArgs([NotNull] TreeNode[] droppedNodes, [CanBeNull] TreeNode targetNode, int index, DragDropEffects effect)
            : base(targetNode, index, effect)
        {
            DroppedNodes = droppedNodes;
        }
    }
}
