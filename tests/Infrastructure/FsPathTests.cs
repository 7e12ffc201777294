/*
 * Tests FsPath's static helpers for comparing, splitting and tidying paths, and PathComparer.
 * Expected values are built with the platform's separator S, so they hold on either separator.
 */
using System.IO;
using lanviTor.Infrastructure;
using Xunit;

namespace Tests.Infrastructure
{
    public class FsPathTests
    {
        private static readonly char S = Path.DirectorySeparatorChar;

        [Fact]
        public void PathsCompareNormalised()
        {
            var temp = Path.GetTempPath();
            // ".." is resolved and a trailing separator is ignored before comparing.
            Assert.True(FsPath.PathsAreEqual(Path.Combine(temp, "a", "..", "b"), Path.Combine(temp, "b") + S));
            Assert.False(FsPath.PathsAreEqual(Path.Combine(temp, "a"), Path.Combine(temp, "b")));
            Assert.True(PathComparer.Default.Equals(Path.Combine(temp, "x"), Path.Combine(temp, ".", "x")));
            // Paths that compare equal must also hash alike, or sets and dictionaries using
            // PathComparer would miss entries.
            Assert.Equal(PathComparer.Default.GetHashCode(Path.Combine(temp, "x")), PathComparer.Default.GetHashCode(Path.Combine(temp, ".", "x")));
        }

        [Fact]
        public void GetDirectoryAndFileFlags()
        {
            var temp = Path.GetTempPath().TrimEnd(S);
            string directory, file;

            Assert.True(FsPath.GetDirectoryAndFile(temp + S + "a.txt", out directory, out file));
            // When the directory is split off a full path it keeps its trailing separator.
            Assert.Equal(temp + S, directory);
            Assert.Equal("a.txt", file);

            Assert.True(FsPath.GetDirectoryAndFile(temp, "b.txt", out directory, out file));
            // When directory and file are passed separately, the directory comes back as given,
            // without a separator added.
            Assert.Equal(temp, directory);
            Assert.Equal("b.txt", file);

            // A path ending in a separator has no file name, so the split fails.
            Assert.False(FsPath.GetDirectoryAndFile(temp + S, out directory, out file));
            // With the fourth argument true, the same directory-only path is accepted and the file
            // name comes back empty.
            Assert.True(FsPath.GetDirectoryAndFile(null, temp + S, false, true, out directory, out file));
            Assert.Equal(string.Empty, file);
            // A blank path fails, while a blank file name passes when the fourth argument is true.
            Assert.False(FsPath.GetDirectoryAndFile(" ", out directory, out file));
            Assert.True(FsPath.GetDirectoryAndFile(temp, " ", false, true, out directory, out file));
            Assert.Equal(temp, directory);
            // A directory that does not exist makes the split fail even though the file name is
            // valid.
            Assert.False(FsPath.GetDirectoryAndFile(temp + S + "missing-dir", "c.txt", out directory, out file));
        }

        [Fact]
        public void DirectoryPathFixing()
        {
            // Trims spaces, turns '/' into the platform separator and ensures exactly one trailing
            // separator; null in gives null out.
            Assert.Equal("dir" + S, FsPath.AppendBackslash(" dir "));
            Assert.Equal("a" + S + "b" + S, FsPath.AppendBackslash("a/b/"));
            Assert.Null(FsPath.AppendBackslash(null));
            // FixDirectoryPath trims and drops the trailing separator, for example "a/bc/" becomes
            // "a", separator, "bc".
            Assert.Equal("ab", FsPath.FixDirectoryPath("ab"));
            Assert.Equal("a" + S + "bc", FsPath.FixDirectoryPath("a/bc/"));
            Assert.Equal("x", FsPath.FixDirectoryPath(" x "));
            // A rooted path is kept as it is; a relative one is joined to the given current
            // directory.
            Assert.Equal(S + "root" + S + "f", FsPath.GetPathWithCurrentDirectory("cur", S + "root" + S + "f"));
            Assert.Equal("cur" + S + "f", FsPath.GetPathWithCurrentDirectory("cur", "f"));
        }

        [Fact]
        public void InvalidCharactersAndExtensions()
        {
            // Both '/' and the null character are dropped from file names.
            Assert.Equal("ab.txt", FsPath.RemoveInvalidFileNameChars("a/b\0.txt"));
            Assert.Equal("ab", FsPath.RemoveInvalidPathChars("a\0b"));
            Assert.Null(FsPath.RemoveInvalidFileNameChars(null));
            // Only the last segment's extension is removed; the dot in "dir.v1" stays.
            Assert.Equal("dir.v1/file", FsPath.GetFilePathWithoutExtension("dir.v1/file.txt"));
            Assert.Equal("noext", FsPath.GetFilePathWithoutExtension("noext"));
            Assert.Equal("dir.v1/file", FsPath.GetFilePathWithoutExtension("dir.v1/file"));
        }
    }
}
