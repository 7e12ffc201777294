/*
 * Works on Windows-style path strings: it strips invalid characters, compares paths by a
 * normalized full form, roots relative paths, adds or trims trailing separators and splits a path
 * into directory and file name. Most methods are pure string work that pass null through.
 * NormalizePath and InternalGetDirectoryAndFile resolve paths through Path.GetFullPath, and the
 * latter may switch the process current directory while it runs. Every GetDirectoryAndFile
 * overload funnels into InternalGetDirectoryAndFile.
 */
using System;
using System.IO;
using System.Linq;
using Annotations = lanviTor.Infrastructure.Annotations;

namespace lanviTor.Infrastructure {
  public static class FsPath {
    /// <summary>
    /// Both separators, so splitting and trimming treat "\" and "/" alike.
    /// </summary>
    internal static readonly char[] DirectorySeparatorChars = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
    internal static readonly char[] InvalidFileNameChars = Path.GetInvalidFileNameChars();
    internal static readonly char[] InvalidPathChars = Path.GetInvalidPathChars();

    [Annotations.Pure]
    public static string RemoveInvalidFileNameChars(string s) {
      if (s == null)
        return null;

      // Characters are dropped, not replaced, and order is kept; on Windows, "a:b?.txt" becomes
      // "ab.txt".
      return new string(s.Where(c => !InvalidFileNameChars.Contains(c)).ToArray());
    }

    [Annotations.Pure]
    public static string RemoveInvalidPathChars(string s) {
      if (s == null)
        return null;

      return new string(s.Where(c => !InvalidPathChars.Contains(c)).ToArray());
    }

    [Annotations.Pure]
    [Annotations.CanBeNull]
    internal static string NormalizePath(string path) {
      // A null path names no place; with the separator added below it would resolve to the root.
      if (path == null)
        return null;

      // Resolving, trimming separators and upper-casing make spellings match: "c:/Temp/" and
      // "C:\TEMP" both become "C:\TEMP". Any exception from GetFullPath yields null.
      try {
        // NOTE 202508: Using Path.GetFullPath() changes "C:" to current directory, so must use "C:\"
        return Path.GetFullPath(path + Path.DirectorySeparatorChar).TrimEnd(DirectorySeparatorChars).ToUpperInvariant();
      }
      catch {
        return null;
      }
    }

    [Annotations.Pure]
    public static bool PathsAreEqual(string path1, string path2) {
      var normalizedPath1 = NormalizePath(path1);
      var normalizedPath2 = NormalizePath(path2);

      // Only when neither side normalizes is the raw text compared, ignoring case, so two nulls
      // are equal. When just one side fails, the result is false.
      if (normalizedPath1 == null && normalizedPath2 == null)
        return string.Equals(path1, path2, StringComparison.InvariantCultureIgnoreCase);

      return normalizedPath1 == normalizedPath2;
    }

    [Annotations.Pure]
    public static string GetPathWithCurrentDirectory(string currentDirectory, string path) {
      // A null or empty path yields the directory itself, untouched and possibly null.
      if (String.IsNullOrEmpty(path))
        return currentDirectory;

      // Rooted paths, including drive-relative "C:file", are returned as given. Otherwise the text
      // is appended with no resolution, so "C:\dir" and "..\a.txt" give "C:\dir\..\a.txt".
      if (IsPathRootedWithoutInvalidPathCheck(path))
        return path;

      // From .NET CurrentDirectory
      return AppendBackslash(currentDirectory) + path;
    }

    [Annotations.Pure]
    public static bool IsPathRootedWithoutInvalidPathCheck(string path) {
      // Only the first two characters are examined, so nothing can throw: "\x", "/x" and "C:"
      // count as rooted, while "a/b" does not.
      if (path != null) {
        int pathLength = path.Length;
        if ((pathLength >= 1 && (path[0] == Path.DirectorySeparatorChar || path[0] == Path.AltDirectorySeparatorChar)) || (pathLength >= 2 && path[1] == Path.VolumeSeparatorChar))
          return true;
      }

      return false;
    }

    [Annotations.Pure]
    public static string AppendBackslash(string directoryPath) {
      if (directoryPath == null)
        return null;

      directoryPath = directoryPath.Trim();

      if (string.IsNullOrWhiteSpace(directoryPath))
        return directoryPath;

      // Replace "alt" (/) with "normal" (\)
      directoryPath = directoryPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

      // Example: " C:/dir " is trimmed, becomes "C:\dir" and gets a separator added, giving
      // "C:\dir\".
      if (directoryPath[directoryPath.Length - 1] == Path.DirectorySeparatorChar)
        return directoryPath;

      return directoryPath + Path.DirectorySeparatorChar;
    }

    /// <summary>
    /// Trims trailing separators but keeps drive roots: "C:" becomes "C:\", a three-character path
    /// such as "C:\" is left alone, and "C:\dir\\" becomes "C:\dir".
    /// </summary>
    [Annotations.Pure]
    public static string FixDirectoryPath(string directoryPath) {
      if (directoryPath == null)
        return null;

      directoryPath = directoryPath.Trim();
      if (string.IsNullOrWhiteSpace(directoryPath) || directoryPath.Length < 2)
        return directoryPath;

      // Replace "alt" (/) with "normal" (\)
      directoryPath = directoryPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

      if (directoryPath.Length == 2) {
        if (directoryPath[1] == Path.VolumeSeparatorChar)
          return directoryPath + Path.DirectorySeparatorChar;

        return directoryPath;
      }

      if (directoryPath.Length == 3)
        return directoryPath;

      return directoryPath.TrimEnd(Path.DirectorySeparatorChar);
    }

    [Annotations.Pure]
    public static string GetFilePathWithoutExtension(string path) {
      if (path != null) {
        int i;
        // A dot before the last separator belongs to a directory, so the file has no extension.
        if ((i = path.LastIndexOf('.')) < 0 || i < path.LastIndexOfAny(DirectorySeparatorChars))
          return path;

        // Only the last extension is cut: "C:\dir\file.tar.gz" gives "C:\dir\file.tar".
        return path.Substring(0, i);
      }

      return null;
    }

    /// <summary>
    /// Each overload passes false for the flags it omits; a null currentDirectory keeps the process
    /// current directory.
    /// </summary>
    public static bool GetDirectoryAndFile(string path, out string directory, out string file) {
      return InternalGetDirectoryAndFile(null, path, false, false, out directory, out file);
    }

    public static bool GetDirectoryAndFile(string path, bool checkInvalidFilePath, out string directory, out string file) {
      return InternalGetDirectoryAndFile(null, path, checkInvalidFilePath, false, out directory, out file);
    }

    public static bool GetDirectoryAndFile(string currentDirectory, string path, out string directory, out string file) {
      return InternalGetDirectoryAndFile(currentDirectory, path, false, false, out directory, out file);
    }

    public static bool GetDirectoryAndFile(string currentDirectory, string path, bool checkInvalidFilePath, out string directory, out string file) {
      return InternalGetDirectoryAndFile(currentDirectory, path, checkInvalidFilePath, false, out directory, out file);
    }

    public static bool GetDirectoryAndFile(string currentDirectory, string path, bool checkInvalidFilePath, bool fileCanBeEmpty, out string directory, out string file) {
      return InternalGetDirectoryAndFile(currentDirectory, path, checkInvalidFilePath, fileCanBeEmpty, out directory, out file);
    }

    private static bool InternalGetDirectoryAndFile(string currentDirectory, string path, bool checkInvalidFilePath, bool fileCanBeEmpty, out string directory, out string file) {
      string oldCurrentDirectory = null;
      directory = string.Empty;
      file = string.Empty;

      try {
        // Relative parts resolve through GetFullPath, so the process-wide current directory is
        // switched here and restored in the finally block.
        if (currentDirectory != null) {
          oldCurrentDirectory = Directory.GetCurrentDirectory();
          Directory.SetCurrentDirectory(currentDirectory);
        }

        currentDirectory = Directory.GetCurrentDirectory();
        // With no path, success requires fileCanBeEmpty; the directory is then the current
        // directory and the file stays empty.
        if (string.IsNullOrWhiteSpace(path)) {
          if (fileCanBeEmpty) {
            directory = currentDirectory;
            return true;
          }

          return false;
        }

        int i = path.LastIndexOfAny(DirectorySeparatorChars);

        if (i > -1) {
          if (i == path.Length - 1) {
            if (fileCanBeEmpty) {
              directory = Path.GetFullPath(path);
              return true;
            }

            return false;
          }

          // Example: with current directory "C:\work", "sub\a.txt" splits at index 3 into
          // directory "C:\work\sub\" (separator kept) and file "a.txt".
          directory = path.Substring(0, i + 1);
          directory = Path.GetFullPath(directory);
          file = path.Substring(i + 1);
        }
        else {
          directory = currentDirectory;
          file = path;
        }

        // The combined result is discarded. The call only lets an invalid file name raise an
        // exception, turning the result into false.
        if (checkInvalidFilePath)
          Path.GetFullPath(Path.Combine(directory, file));

        return true;
      }
      catch {
        return false;
      }
      finally {
        // Only a directory that was actually switched is restored; a failure to restore is
        // swallowed so the return value stands.
        if (!String.IsNullOrEmpty(oldCurrentDirectory)) {
          try {
            Directory.SetCurrentDirectory(oldCurrentDirectory);
          }
          catch { }
        }
      }
    }
  }
}
