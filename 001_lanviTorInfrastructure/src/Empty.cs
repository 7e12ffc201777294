/*
 * Shares one zero-length array for each element type T.
 */
namespace lanviTor.Infrastructure {
  public static class Empty<T> {
    public static readonly T[] Array = new T[0];
  }
}
