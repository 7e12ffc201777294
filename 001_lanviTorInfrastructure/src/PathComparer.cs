using System.Collections.Generic;

namespace lanviTor.Infrastructure {
  /// <summary>
  /// Compares paths as FsPath.PathsAreEqual does.
  /// </summary>
  public sealed class PathComparer : IEqualityComparer<string> {
    public static readonly PathComparer Default = new PathComparer();

    public bool Equals(string x, string y) {
      return FsPath.PathsAreEqual(x, y);
    }

    public int GetHashCode(string path) {
      var normalizedPath = FsPath.NormalizePath(path) ?? (path ?? string.Empty).ToUpperInvariant();
      return normalizedPath.GetHashCode();
    }
  }
}
