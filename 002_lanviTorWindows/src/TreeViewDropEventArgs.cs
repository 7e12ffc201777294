using System;
using System.Windows.Forms;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows
{
    /// <summary>
    /// Where something is dropped on a tree: the target node (null for the tree itself), the index
    /// among its children and the drop effect.
    /// </summary>
    public class TreeViewDropEventArgs : EventArgs
    {
        public TreeViewDropEventArgs([CanBeNull] TreeNode targetNode, int index, DragDropEffects effect)
        {
            TargetNode = targetNode;
            Index = index;
            Effect = effect;
        }

        [CanBeNull]
        public TreeNode TargetNode { get; private set; }
        public int Index { get; private set; }
        public DragDropEffects Effect { get; private set; }
    }
}
