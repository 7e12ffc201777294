using System.Collections;
using System.Collections.Generic;

namespace lanviTor.Infrastructure {
  /// <summary>
  /// A read-only view of a list that follows the list's later changes.
  /// </summary>
  public class ReadOnlyListWrapper<T> : IReadOnlyList<T> {
    private readonly List<T> list;

    public ReadOnlyListWrapper(List<T> list) {
      this.list = list;
    }

    public T this[int index] {
      get { return list[index]; }
    }

    public int Count {
      get { return list.Count; }
    }

    public IEnumerator<T> GetEnumerator() {
      return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
  }
}
