/*
 * Shuffles a list in place with Fisher–Yates: each position from the end swaps with a random index
 * at or below it, using one shared Random.
 */
using System;
using System.Collections.Generic;

namespace lanviTor.Infrastructure {
  public static class IListExtensions {
    private static readonly Random random = new Random();
    public static void Shuffle<T>(this IList<T> list) {
      int n = list.Count;
      while (n > 1) {
        n--;
        int k = random.Next(n + 1);
        T value = list[k];
        list[k] = list[n];
        list[n] = value;
      }
    }
  }
}
