using System;
using System.IO;
using System.Linq;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows
{
    /// <summary>
    /// The dropped files, folders already expanded and filtered.
    /// </summary>
    public class FileDragDropEventArgs : EventArgs
    {
        public FileDragDropEventArgs([NotNull] string[] fileNames)
        {
            FileNames = fileNames;
        }

        [NotNull]
        public string[] FileNames { get; private set; }
    }

    public partial class FileDragDropHandler
    {
        /// <summary>
        /// Without a list every file is taken; otherwise the extension, without its dot and in any
        /// case, must be in the list, e.g. "st4" takes "a.ST4".
        /// </summary>
        public bool IsFileExtensionAcceptable(string path)
        {
            if (AcceptableFileExtensions == null)
            {
                return true;
            }

            var extension = (Path.GetExtension(path) ?? string.Empty).TrimStart('.');
            return AcceptableFileExtensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
