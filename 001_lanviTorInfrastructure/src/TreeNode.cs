using System.Collections.Generic;

namespace lanviTor.Infrastructure {
  /// <summary>
  /// A node of a tree holding one item. Parents run from the root down to the direct parent.
  /// </summary>
  public class TreeNode<T> {
    private readonly List<TreeNode<T>> children = new List<TreeNode<T>>();
    private TreeNode<T> parent;

    public TreeNode(T item) {
      Item = item;
    }

    public T Item { get; private set; }

    public IReadOnlyList<TreeNode<T>> Children {
      get { return children; }
    }

    public IReadOnlyList<TreeNode<T>> Parents {
      get {
        var parents = new List<TreeNode<T>>();
        for (var node = parent; node != null; node = node.parent)
          parents.Insert(0, node);
        return parents;
      }
    }

    public IReadOnlyList<TreeNode<T>> ParentsAndItself {
      get {
        var nodes = new List<TreeNode<T>>(Parents);
        nodes.Add(this);
        return nodes;
      }
    }

    /// <summary>
    /// Adds a child holding item and returns it, so trees can be built in one expression.
    /// </summary>
    public TreeNode<T> AddChild(T item) {
      var child = new TreeNode<T>(item) { parent = this };
      children.Add(child);
      return child;
    }

    /// <summary>
    /// This node followed by all its descendants, depth first.
    /// </summary>
    public List<TreeNode<T>> ToFlatList() {
      var result = new List<TreeNode<T>> { this };
      foreach (var child in children)
        result.AddRange(child.ToFlatList());
      return result;
    }
  }
}
