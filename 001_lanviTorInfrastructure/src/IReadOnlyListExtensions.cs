/*
 * Linear IndexOf for read-only lists using the default equality comparer. It returns the first
 * matching index, or -1 when nothing matches.
 */
using System;
using System.Collections.Generic;

namespace lanviTor.Infrastructure {
  public static class IReadOnlyListExtensions {
    public static int IndexOf<T>(this IReadOnlyList<T> readOnlyList, T value) {
      int count = readOnlyList.Count;
      var defaultEqualityComparer = EqualityComparer<T>.Default;
      for (int i = 0; i < count; i++) {
        if (defaultEqualityComparer.Equals(readOnlyList[i], value))
          return i;
      }

      return -1;
    }
  }
}
