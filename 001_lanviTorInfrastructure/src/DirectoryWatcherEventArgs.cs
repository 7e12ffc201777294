/*
 * Event data for a directory watcher, set once at construction: whether a directory changed, and
 * the full paths involved.
 */
using System;

namespace lanviTor.Infrastructure {
  public class DirectoryWatcherEventArgs : EventArgs {
    public bool IsDirectoryChange { get; private set; }
    public string[] FullPaths { get; private set; }

    public DirectoryWatcherEventArgs(bool isDirectoryChange, string[] fullPaths) {
      IsDirectoryChange = isDirectoryChange;
      FullPaths = fullPaths;
    }
  }
}
