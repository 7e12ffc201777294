/*
 * Finiteness checks for doubles, plus GetInteger, which returns an int only for an exact whole
 * value: 3.0 gives 3, while 3.5 and NaN give null.
 */
using System;

namespace lanviTor.Infrastructure {
  public static class DoubleExtensions {
    public static bool IsValid(this double d) {
      return !Double.IsNaN(d) && !Double.IsInfinity(d);
    }

    public static int? GetInteger(this double d) {
      if (d.IsValid()) {
        int i = (int)d;
        if (d.Equals(i)) {
          return i;
        }
      }

      return null;
    }
  }
}
