/*
 * True only for finite floats; NaN and both infinities are rejected.
 */
using System;

namespace lanviTor.Infrastructure {
  public static class SingleExtensions {
    public static bool IsValid(this float d) {
      return !Single.IsNaN(d) && !Single.IsInfinity(d);
    }
  }
}
