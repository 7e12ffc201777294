using System.Collections;

namespace lanviTor.Infrastructure {
  public static class Is {
    /// <summary>
    /// True for a null or empty array or dictionary.
    /// </summary>
    public static bool NullOrEmpty(ICollection collection) {
      return collection == null || collection.Count == 0;
    }
  }
}
