/*
 * Turns files and folders dropped onto a set of WinForms controls into a filtered list of file
 * paths and raises events with it. Each registered control has its DragEnter and DragDrop events
 * wired to handlers that share GetDroppedFiles. GetDroppedFiles expands dropped folders and keeps
 * only paths that pass IsFileExtensionAcceptable. DragEnter uses the result to show a copy effect
 * or refuse the drop, and DragDrop raises BeforeDragDrop and then FileDragDrop. AllowOnlyOneFile
 * is read on every drag, so changing it later affects the next drag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using lanviTor.Infrastructure;
using lanviTor.Infrastructure.Annotations;
using System.Linq;

namespace lanviTor.Windows
{
    public partial class FileDragDropHandler
    {
        /// <summary>
        /// Typed as IReadOnlyList, so registration goes through AddControlToHandle, which also
        /// wires the drag events.
        /// </summary>
        public readonly IReadOnlyList<Control> ControlsToHandle;

        public event EventHandler BeforeDragDrop;

        public event EventHandler<FileDragDropEventArgs> FileDragDrop;

        [CanBeNull]
        private string[] acceptableFileExtensions;

        [CanBeNull]
        public string[] AcceptableFileExtensions
        {
            get
            {
                return acceptableFileExtensions;
            }
            // Stores a copy of the given sequence, so later changes to the caller's array do not
            // affect this handler; null is stored as null.
            set
            {
                acceptableFileExtensions = value != null ? value.ToArray() : null;
            }
        }

        public bool AllowOnlyOneFile { get; set; }

        public void AddControlToHandle(Control control)
        {
            // Null and already registered controls are ignored, so a control's handlers are never
            // attached twice and one drop is never reported twice.
            if (control == null || controlsToHandle.Contains(control))
            {
                return;
            }

            controlsToHandle.Add(control);
            control.DragEnter += DragEnter;
            control.DragDrop += DragDrop;
        }

        public void RemoveControlToHandle(Control control)
        {
            if (control == null)
            {
                return;
            }

            // Handlers are detached only when the control was actually registered.
            var removed = controlsToHandle.Remove(control);
            if (removed)
            {
                control.DragEnter -= DragEnter;
                control.DragDrop -= DragDrop;
            }
        }

        /// <summary>
        /// Although declared after the constructors, this initializer runs before any constructor
        /// body, so AddControlToHandle can already use the list there.
        /// </summary>
        [NotNull]
        private readonly List<Control> controlsToHandle = new List<Control>();

        public FileDragDropHandler(Control[] controls, bool allowOnlyOneFile = false, IEnumerable<string> acceptableFileExtensions = null)
        {
            ControlsToHandle = new ReadOnlyListWrapper<Control>(controlsToHandle);

            foreach (var c in controls)
            {
                AddControlToHandle(c);
            }

            if (acceptableFileExtensions != null)
            {
                AcceptableFileExtensions = acceptableFileExtensions.ToArray();
            }

            AllowOnlyOneFile = allowOnlyOneFile;
        }

        /// <summary>
        /// A null control ends up in the array but is skipped by AddControlToHandle.
        /// </summary>
        public FileDragDropHandler(Control controlToHandle, bool allowOnlyOneFile = false, IEnumerable<string> acceptableFileExtensions = null)
            : this(new[] { controlToHandle }, allowOnlyOneFile, acceptableFileExtensions)
        {
        }

        protected virtual void OnBegoreDragDrop(object sender)
        {
            BeforeDragDrop.Raise(sender, EventArgs.Empty);
        }

        protected virtual void OnFileDragDrop(object sender, [NotNull] string[] fileNames)
        {
            FileDragDrop.Raise(sender, new FileDragDropEventArgs(fileNames));
        }

        private void DragEnter(object sender, DragEventArgs e)
        {
            var droppedFiles = GetDroppedFiles(e);
            // Copy is allowed only when at least one acceptable file remains. With
            // AllowOnlyOneFile, a dropped folder holding three acceptable files is refused.
            if (droppedFiles != null && droppedFiles.Length > 0 && (!AllowOnlyOneFile || droppedFiles.Length == 1))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                var droppedFiles = GetDroppedFiles(e);
                if (!Is.NullOrEmpty(droppedFiles))
                {
                    OnBegoreDragDrop(sender);
                    // Handler exceptions are logged by the catch below. With AllowOnlyOneFile
                    // only the first file is passed on.
                    OnFileDragDrop(sender, AllowOnlyOneFile ? new[] { droppedFiles[0] } : droppedFiles);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("FileDragDropHandler.DragDrop error", ex);
            }
        }

        [CanBeNull]
        private string[] GetDroppedFiles(DragEventArgs e)
        {
            try
            {
                var droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (droppedFiles == null)
                {
                    return null;
                }

                var files = new List<string>();
                // Folders are expanded one level only, because Directory.GetFiles is not
                // recursive, and their files are filtered too. Paths that are neither folders nor
                // acceptable are left out.
                foreach (var path in droppedFiles)
                {
                    if (Directory.Exists(path))
                    {
                        files.AddRange(Directory.GetFiles(path).Where(IsFileExtensionAcceptable));
                    }
                    else if (IsFileExtensionAcceptable(path))
                    {
                        files.Add(path);
                    }
                }

                return files.ToArray();
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreadable folder, is logged and reported as null, which
                // DragEnter treats as a refused drop.
                Logger.Error("FileDragDropHandler.GetDroppedFiles error", ex);
                return null;
            }
        }
    }
}
