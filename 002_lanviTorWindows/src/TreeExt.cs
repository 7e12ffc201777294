/*
 * Extension that reports the size of the image a tree node shows. It uses the selected image when
 * the node is selected and prefers the index over the key. It returns Size.Empty when there is no
 * tree, no image list or no image.
 */
using lanviTor.Infrastructure.Annotations;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    public static class TreeExt
    {
        public static Size GetImageSize([NotNull] this TreeNode treeNode)
        {
            if (treeNode == null) throw new ArgumentNullException("treeNode");

            var tree = treeNode.TreeView;
            if (tree == null || tree.ImageList == null)
            {
                return Size.Empty;
            }

            var imgIndex = treeNode.IsSelected ? treeNode.SelectedImageIndex : treeNode.ImageIndex;
            // An image index of -1 means none is set, so the key is tried next.
            if (imgIndex > -1)
            {
                // note: List will thrown if index < 0
                return tree.ImageList.Images[imgIndex].Size;
            }

            var imgKey = treeNode.IsSelected ? treeNode.SelectedImageKey : treeNode.ImageKey;
            if (!String.IsNullOrEmpty(imgKey))
            {
                var img = tree.ImageList.Images[imgKey];
                // A key missing from the image list yields null, which is reported as an empty
                // size.
                return img == null ? Size.Empty : img.Size;
            }

            return Size.Empty;
        }
    }
}
