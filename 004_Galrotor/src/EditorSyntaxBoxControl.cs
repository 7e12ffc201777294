/*
 * A Windows Forms syntax-editor control that ties one text buffer to at most one file on disk.
 * Loading and saving go through FilePath, whose setter clears the unsaved name, deletes the old
 * backup, points a FileSystemWatcher at the new file and refreshes the owning tab's caption. The
 * recorded last write time and the Saving flag let the watcher handler raise FileChanged only when
 * the file changes from outside. A thirty-second timer writes the buffer to a backup file, which
 * ReadBackupFile and GetTempBackupFiles expose for recovery. Breakpoint edits on document rows are
 * reconciled with a five-slot breakpoint table held in DataSet.
 */
using Alsing.SourceCode;
using Alsing.Windows.Forms.SyntaxBox;
using lanviTor.Infrastructure;
using lanviTor.Infrastructure.Annotations;
using lanviTor.Windows.SyntaxBox;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Galrotor
{
    public sealed class EditorSyntaxBoxControl : FsSyntaxBoxControlWithTokens
    {
        private const string BACKUP_FILE_EXTENSION = ".bak";
        /// <summary>
        /// The Windows Forms timer takes milliseconds, so 1000 * 30 gives 30000.
        /// </summary>
        private const int BACKUP_FILE_INTERVAL = (1000 * 30); //Backup....every 30 seconds

        /// <summary>
        /// The entries carry no leading dot, so a caller comparing them with Path.GetExtension
        /// output has to strip or add the dot itself.
        /// </summary>
        public static readonly string[] AcceptableFileExtensions =
            new[]
                {
                    "st4",
                    "st3",
                    "txt",
                };

        [NotNull]
        private readonly FileSystemWatcher fileSystemWatcher;

        /// <summary>
        /// Holds the write time recorded after the last load or save. It stays null when there is
        /// no path or the read failed, and a null value makes IsModifiedTimeChanged report no
        /// change.
        /// </summary>
        private DateTime? lastModifiedTime;
        private string filePath = "";
        private bool fileReadOnly;
        private bool editorReadOnly;
        private bool editorEnableSyntaxHighlighting;

        private readonly Timer timerBackup;
        [CanBeNull]
        private static readonly string tempBackupDirectory = GetTempBackupDirectory();
        [CanBeNull]
        private string tempBackupFilePath;

        public event EventHandler FileChanged;

        [NotNull]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string FilePath
        {
            get { return filePath ?? string.Empty; }
            private set
            {
                // This runs before the equality check, so even reassigning the same path drops the
                // unsaved name; after that, FilePathOrUnsaved yields null for an empty path.
                UnSavedFileName = null;
                if (filePath == value)
                {
                    return;
                }

                // The backup is deleted while filePath still holds the old value, so
                // BackupFilePath resolves to the old .bak or temp file, not to one for the new
                // path.
                DeleteBackupFile();

                filePath = value;

                try
                {
                    if (string.IsNullOrEmpty(filePath))
                    {
                        fileSystemWatcher.EnableRaisingEvents = false;
                    }
                    else
                    {
                        // The watcher looks at one file, using its directory plus an exact file
                        // name filter. If the path is invalid, watching is switched off rather
                        // than failing the assignment. Raising is switched off first, as a watcher
                        // that is raising events keeps its old Path and Filter under Mono.
                        fileSystemWatcher.EnableRaisingEvents = false;
                        fileSystemWatcher.Path = DirectoryName;
                        fileSystemWatcher.Filter = FileName;
                        fileSystemWatcher.EnableRaisingEvents = true;
                    }
                }
                catch (Exception exc)
                {
                    // A bad directory or name lands here; the path is still stored and only the
                    // watching is lost.
                    Logger.Error("Editor.FilePath error when setting fileSystemWatcher", exc);
                    fileSystemWatcher.EnableRaisingEvents = false;
                }

                // Called on every real path change, so the tab caption and tooltip follow saves
                // under a new name.
                UpdateTabText();
            }
        }

        [NotNull]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string FileName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    return string.Empty;
                }

                try
                {
                    // Path.GetFileName can throw on illegal path characters in some runtimes, and
                    // the catch turns that into an empty name.
                    return Path.GetFileName(FilePath);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        [NotNull]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string DirectoryName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    return string.Empty;
                }

                try
                {
                    return Path.GetDirectoryName(FilePath) ?? string.Empty;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string FilePathOrUnsaved
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(FilePath))
                {
                    return FilePath;
                }

                // May return null when there is no path and the unsaved name was cleared by the
                // FilePath setter.
                return UnSavedFileName;
            }
        }

        [NotNull]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string FileNameOrUnsaved
        {
            get
            {
                string fileName = FileName;

                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    return fileName;
                }

                // Falls back to the empty fileName, so the result is never null even after
                // UnSavedFileName is cleared.
                return UnSavedFileName ?? fileName;
            }
        }

        [CanBeNull]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public TabPage TabPage { get; private set; }

        [CanBeNull]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string UnSavedFileName { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool Modified
        {
            get { return Document.Modified; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool Saving { get; private set; }

        private bool FileReadOnly
        {
            get { return fileReadOnly; }
            set
            {
                fileReadOnly = value;
                // Each of the two read-only flags recomputes the combined state, so setting one
                // never overrides the other.
                UpdateReadOnly();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal bool EditorReadOnly
        {
            get { return editorReadOnly; }
            set
            {
                editorReadOnly = value;
                UpdateReadOnly();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal bool EditorEnableSyntaxHighlighting
        {
            get { return editorEnableSyntaxHighlighting; }
            set
            {
                editorEnableSyntaxHighlighting = value;
                UpdateEnableSyntaxHighlighting();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        private string BackupFilePath
        {
            get
            {
                // A saved file backs up beside itself, for example prog.st4 to prog.st4.bak.
                if (!string.IsNullOrEmpty(FilePath))
                {
                    return FilePath + BACKUP_FILE_EXTENSION;
                }

                if (!string.IsNullOrEmpty(tempBackupFilePath))
                {
                    return tempBackupFilePath;
                }

                if (!string.IsNullOrEmpty(tempBackupDirectory))
                {
                    try
                    {
                        // The directory is created lazily on the first backup of an unsaved
                        // buffer. A failure here falls through to the empty string, and the later
                        // write then fails and is logged.
                        Directory.CreateDirectory(tempBackupDirectory);
                        tempBackupFilePath = Path.Combine(tempBackupDirectory, Path.GetRandomFileName());
                        return tempBackupFilePath;
                    }
                    catch { }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// This parameterless form gives the control no tab and a default unsaved name.
        /// </summary>
        public EditorSyntaxBoxControl() : this(null, "program 1")
        {
        }

        public EditorSyntaxBoxControl(TabPage tabPage, [NotNull] string unSavedFileName)
        {
            Parser = new FsSyntaxBoxParserWithTokens(this);

            TabPage = tabPage;
            UnSavedFileName = unSavedFileName;

            AllowZoomWithMouseWheel = true;
            FontSize = 12.5F;
            ImeMode = ImeMode.NoControl;
            Indent = IndentStyle.Scope;
            AllowDrop = true;

            Document.BreakPointAdded += syntaxDocument_BreakPointAdded;
            Document.BreakPointRemoved += syntaxDocument_BreakPointRemoved;
            Document.ModifiedChanged += syntaxDocument_ModifiedChanged;

            // With SynchronizingObject set to the control, watcher events are marshalled onto the
            // UI thread, so the handler can read control state and raise FileChanged there.
            fileSystemWatcher = new FileSystemWatcher { SynchronizingObject = this };
            fileSystemWatcher.Changed += fileSystemWatcher_Changed;
            // Deletes share the Changed handler; for a deleted file the File.Exists test in that
            // handler fails, so the write-time check is skipped and FileChanged is raised.
            fileSystemWatcher.Deleted += fileSystemWatcher_Changed;

            timerBackup = new Timer { Interval = BACKUP_FILE_INTERVAL };
            timerBackup.Tick += timerBackup_Tick;

            AllowBreakPoints = true;
            
        }

        [CanBeNull]
        private static string GetTempBackupDirectory()
        {
            try
            {
                // The backups go in a product-named subfolder of the user's temp directory, shared
                // by every editor instance.
                return Path.Combine(Path.GetTempPath(), App.ProductName, "editorbackup");
            }
            catch
            {
                return null;
            }
        }

        internal void SetTab([NotNull] TabPage tabPage)
        {
            TabPage = tabPage;
        }

        private void UpdateTabText()
        {
            if (TabPage == null)
            {
                return;
            }

            var text = FileNameOrUnsaved;
            // A modified buffer shows a trailing " *" after its name, for example "prog.st4 *".
            if (Document.Modified)
            {
                text += " *";
            }

            TabPage.Text = text;
            TabPage.ToolTipText = FilePathOrUnsaved;
        }

        public bool IsModifiedTimeChanged()
        {
            try
            {
                var newLastModifiedTime = File.GetLastWriteTime(FilePath);
                // This is a lifted comparison on DateTime?, so if lastModifiedTime is null the
                // result is false. Only a strictly later write time counts as a change.
                return lastModifiedTime < newLastModifiedTime;
            }
            catch (Exception e)
            {
                Logger.Warning("EditorSyntaxBoxControl.IsModifiedTimeChanged error", e);
                return false;
            }
        }

        public void BeginLoading()
        {
            // This only sets the loading flag. EndLoading clears it and decides whether the backup
            // timer starts.
            loading = true;
        }

        public void EndLoading(bool startBackupFile)
        {
            loading = false;

            if (startBackupFile)
            {
                StartBackupFile();
            }
        }

        public void LoadFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            // The text is loaded before FilePath is assigned, so the watcher is only switched on
            // once the new content is in place.
            this.Open(path);
            FilePath = path;

            // The FilePath setter has already stopped the timer if the path changed. This stop
            // also covers reloading the same path, and the timer stays stopped until
            // StartBackupFile or EndLoading(true) runs.
            timerBackup.Stop();

            try
            {
                var flags = File.GetAttributes(path);
                FileReadOnly = flags.HasFlag(FileAttributes.ReadOnly);
            }
            catch
            {
                // If the attributes cannot be read, the file is treated as read-only and the
                // editor blocks edits instead of allowing a save that might fail.
                FileReadOnly = true;
            }

            // Recording the new write time lets the watcher handler ignore the events raised by
            // this load.
            UpdateLastModifiedTime();

            App.Settings.AddToRecentFiles(path);
        }

        public bool SaveFile(string path)
        {
            try
            {
                // A null path saves back to the current file. An empty FilePath is passed on to
                // Save unchanged.
                path = path ?? FilePath;
                // Saving stays true for the whole write, so watcher events that arrive during the
                // save are ignored. The finally block clears it even when Save throws, and that
                // exception reaches the caller.
                Saving = true;

                this.Save(path);
                FilePath = path;
                FileReadOnly = false;

                // Once the save has finished, the watcher compares against this time, so the
                // control's own write is not reported as an outside change.
                UpdateLastModifiedTime();

                App.Settings.AddToRecentFiles(FilePath);
                
                return true;
            }

            finally
            {
                Saving = false;
            }
        }

        public void GoToLine(int line, bool scrollIntoView)
        {
            line--;
            GotoLine(line);
            if (scrollIntoView)
            {
                ScrollIntoView(line);
            }
            else
            {
                // Without scrolling, the caret row is only brought into view as far as needed.
                Caret.CurrentRow.EnsureVisible();
            }

            Focus();
            
        }

        private void UpdateLastModifiedTime()
        {
            lastModifiedTime = GetFileLastModifiedTime();
        }

        private DateTime? GetFileLastModifiedTime()
        {
            return GetFileProperty(File.GetLastWriteTime);
        }

        private DateTime? GetFileCreationTime()
        {
            return GetFileProperty(File.GetCreationTime);
        }

        /// <summary>
        /// Shared by the time getters. It returns null both when there is no path and when the file
        /// call throws, so callers cannot tell these cases apart.
        /// </summary>
        private T? GetFileProperty<T>(Func<string, T> func)
            where T : struct
        {
            if (string.IsNullOrEmpty(FilePath))
            {
                return null;
            }

            try
            {
                return func(FilePath);
            }
            catch
            {
                return null;
            }
        }

        private void UpdateReadOnly()
        {
            // The editor is read-only if the file is read-only on disk or the editor setting asks
            // for it.
            ReadOnly = FileReadOnly || EditorReadOnly;
        }

        private void UpdateEnableSyntaxHighlighting()
        {
            var value = EditorEnableSyntaxHighlighting;
            EnableSyntaxHighlighting = value;
            // The completion list follows the highlighting switch, so turning highlighting off
            // also turns completion off.
            AutoListEnabled = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timerBackup.Dispose();
                fileSystemWatcher.Dispose();
                Document.Dispose();
            }

            // The backup is removed even when disposing is false, so closing an editor normally
            // leaves no backup behind.
            DeleteBackupFile();
            base.Dispose(disposing);
        }

        private void syntaxDocument_BreakPointRemoved(object sender, RowEventArgs e)
        {
            // Any single breakpoint toggle triggers a full reconcile with the five-slot table
            // rather than an incremental update.
            EvaluateBreakPoints(false);
        }

        private void syntaxDocument_BreakPointAdded(object sender, RowEventArgs e)
        {
            EvaluateBreakPoints(false);
        }

        private void syntaxDocument_ModifiedChanged(object sender, EventArgs e)
        {
            UpdateTabText();
        }

        private void fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // The watcher also fires for this control's own writes, after the save has returned;
            // an existing file whose write time is the one recorded by the save is not a change.
            // Only the exact current path raises FileChanged. Deletes go through here too.
            if (e.FullPath != FilePath || Saving || (File.Exists(FilePath) && !IsModifiedTimeChanged()))
            {
                return;
            }

            OnFileChanged();
        }

        private void timerBackup_Tick(object sender, EventArgs e)
        {
            UpdateBackupFile();
        }

        private void UpdateBackupFile()
        {
            // The timer is stopped while the file is written so that a slow write cannot overlap
            // with the next tick. It is restarted at the end even if the write failed.
            timerBackup.Stop();

            try
            {
                var backupFilePath = BackupFilePath;
                // Truncate rewrites an existing backup in place, and Create makes a new one.
                var mode = File.Exists(backupFilePath) ? FileMode.Truncate : FileMode.Create;
                using (var fs = new FileStream(backupFilePath, mode))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        sw.Write(Text);
                        sw.Close();
                    }

                    fs.Close();
                }

                if (!string.IsNullOrEmpty(FilePath))
                {
                    // Only the .bak next to a saved file is hidden; temp backups keep their
                    // default attributes. SetAttributes replaces the existing attributes rather
                    // than adding to them.
                    File.SetAttributes(backupFilePath, FileAttributes.Hidden);
                }
            }
            catch (Exception e)
            {
                Logger.Warning("EditorSyntaxBoxControl.UpdateBackupFile error", e);
            }

            timerBackup.Start();
        }

        private void DeleteBackupFile()
        {
            timerBackup.Stop();

            try
            {
                // BackupFilePath is read twice. For an unsaved buffer with no cached temp name,
                // the getter may create a new random name, and then there is nothing to delete.
                if (File.Exists(BackupFilePath))
                {
                    File.Delete(BackupFilePath);
                }
            }
            catch (Exception e)
            {
                Logger.Warning("EditorSyntaxBoxControl.DeleteBackupFile error", e);
            }
        }

        internal void StartBackupFile()
        {
            timerBackup.Stop();
            // Stopping before starting restarts the full 30-second countdown instead of keeping a
            // partly elapsed one.
            timerBackup.Start();
        }

        [CanBeNull]
        internal string ReadBackupFile()
        {
            if (string.IsNullOrEmpty(FilePath))
            {
                return null;
            }

            try
            {
                // The timer is left stopped, so a restored backup is not overwritten before the
                // caller decides what to do with it.
                timerBackup.Stop();

                var backupfilePath = BackupFilePath;
                if (!File.Exists(backupfilePath))
                {
                    return null;
                }

                var lastEditTime = File.GetLastWriteTime(FilePath);
                var backupLastEditTime = File.GetLastWriteTime(backupfilePath);
                // The backup is offered only if it was written strictly after the file and its
                // text differs, so a stale or identical .bak gives null.
                if (backupLastEditTime <= lastEditTime ||
                    File.ReadAllText(FilePath) == File.ReadAllText(backupfilePath))
                {
                    return null;
                }

                return File.ReadAllText(backupfilePath);
            }
            catch (Exception e)
            {
                Logger.Error("EditorSyntaxBoxControl.ReadBackupFile error", e);
                return null;
            }
        }

        [CanBeNull]
        internal static string[] GetTempBackupFiles()
        {
            if (string.IsNullOrEmpty(tempBackupDirectory))
            {
                return null;
            }

            try
            {
                if (!Directory.Exists(tempBackupDirectory))
                {
                    return null;
                }

                // These are the temp backups left by unsaved buffers of every instance, for
                // example after a crash. It returns null if the folder is missing or cannot be
                // listed.
                return Directory.GetFiles(tempBackupDirectory);
            }
            catch (Exception e)
            {
                Logger.Error("EditorSyntaxBoxControl.GetTempBackupFiles error", e);
                return null;
            }
        }

        private void OnFileChanged()
        {
            FileChanged.Raise(this, EventArgs.Empty);
        }

        public void CommentSelection()
        {

        }

        public void UncommentSelection()
        {

        }


        private bool evaluatingBreakPoints;

        private bool loading;

        public void EvaluateBreakPoints(bool clearAll)
        {
            // Returns at once on re-entry. If a breakpoint change made below raises the document's
            // breakpoint events, the nested call does nothing.
            if (evaluatingBreakPoints)
            {
                return;
            }

            evaluatingBreakPoints = true;

            try
            {
                int ix;
                int iy;
                int temp;

                if (clearAll == true)
                {
                    for (ix = 0; ix < Document.Count; ix++)
                    {
                        Document[ix].Breakpoint = false;
                    }

                    // In the slot table, 65535 marks an empty slot throughout this method.
                    for (ix = 0; ix < 5; ix++)
                    {
                        DataSet.bpLines[ix] = 65535;
                    }

                    DataSet.bpIndex = 0;

                    // When clearing, the count is compared with bpIndexOld just as in the normal
                    // path, so the change is only flagged if the count differs.
                    if (DataSet.bpIndex != DataSet.bpIndexOld)
                    {
                        DataSet.com_TxState = 14; // Take new program cmd TX state
                        DataSet.com_RxState = 0; // Clear Rx state
                        DataSet.pgCtr_monitor = 0;
                    }

                    return;
                }

                // remove breakpoints on doc lines not breakpoint enabled
                for (ix = 0; ix < Document.Count; ix++)
                {
                    // Document rows are 0-based, but bpEnbLines and bpPrgCtr are indexed from 1,
                    // so row ix reads entry ix + 1.
                    if (DataSet.bpEnbLines[ix + 1] == 0)
                        Document[ix].Breakpoint = false;
                }


                // search for changes in breakpoint line numbers
                int numBreakpoints = 0;
                // For each of the five slots, the rows are scanned for a breakpoint whose bpPrgCtr
                // value equals the slot. A match keeps the slot, and reaching the last row without
                // one empties it. With an empty document the scan does not run and the slots keep
                // their values.
                for (iy = 0; iy < 5; iy++)
                {
                    // see if any document breakpoints match PLC breakpoints
                    // if found, exit and look for next breakpoint
                    for (ix = 0; ix < Document.Count; ix++)
                    {
                        if (Document[ix].Breakpoint == true)
                        {
                            // if breakpoint found and lines match
                            if (DataSet.bpLines[iy] == DataSet.bpPrgCtr[ix + 1])
                            {
                                break;
                            }
                            // else count breakpoints
                            else
                            {
                                numBreakpoints++;
                            }
                        }

                        // check if reached at the end, set to empty
                        if (ix >= Document.Count - 1)
                        {
                            // The match test above runs first in the same pass, so a match on the
                            // last row breaks out before this clears the slot.
                            DataSet.bpLines[iy] = 65535;
                        }

                    }	// find next breakpoint
                }

                // if breakpoints not found, add one
                ix = 0;
                // bpIndex is recounted from scratch: each occupied slot adds one here, and each
                // newly filled slot adds one below.
                DataSet.bpIndex = 0;

                for (iy = 0; iy < 5; iy++)
                {
                    // exit if line is not empty (breakpint found)
                    if (DataSet.bpLines[iy] != 65535)
                    {
                        DataSet.bpIndex++;
                        continue;
                    }

                    // search for new breakpoints
                    while (ix < Document.Count)
                    {
                        // ix is shared by all slots and is not reset, so each row is offered at
                        // most once. Example: slots [12, empty, empty, empty, empty] with
                        // breakpoint rows whose counters are 12 and 30 fill slot 1 with 30 and
                        // give bpIndex 2.
                        if (DataSet.bpLines[iy] == 65535 && Document[ix].Breakpoint == true)
                        {
                            // check if this breakpoint line is already in the PLC
                            // breakpoint list, if found exit, else add to list
                            temp = 0;
                            // A counter already in any slot is skipped, so two rows that map to
                            // the same counter take only one slot.
                            for (int j = 0; j < 5; j++)
                            { if (DataSet.bpLines[j] == DataSet.bpPrgCtr[ix + 1]) temp = 1; }
                            if (temp == 0)
                            {
                                // place new breakpoint in the PLC breakpoint list
                                DataSet.bpLines[iy] = DataSet.bpPrgCtr[ix + 1];
                                DataSet.bpIndex++;
                                ix++;
                                break;		// new breakpoint found	
                            }
                        }
                        ix++;
                    }
                }

                // if 5 breakpoints found, remove extra breakpoints from document
                if (DataSet.bpIndex >= 5)
                {
                    // With all five slots full, any row breakpoint whose counter is not in the
                    // table is removed, so the document never shows more breakpoints than the
                    // table holds.
                    for (ix = 0; ix < Document.Count; ix++)
                    {
                        if (Document[ix].Breakpoint == true)
                        {
                            int match = 0;
                            for (iy = 0; iy < 5; iy++)
                            {
                                if (DataSet.bpLines[iy] == DataSet.bpPrgCtr[ix + 1])
                                {
                                    match = 1;
                                }
                            }

                            if (match == 0)
                            {
                                Document[ix].Breakpoint = false;
                            }
                        }
                    }
                }

                // Only a change in the number of used slots triggers the state reset. A swap that
                // keeps the count the same does not.
                if (DataSet.bpIndex != DataSet.bpIndexOld)
                {
                    DataSet.com_TxState = 14; // Take new program cmd TX state
                    DataSet.com_RxState = 0; // Clear Rx state
                    DataSet.pgCtr_monitor = 0;
                }
            }
            
            catch (Exception)
            {
            }
            
            finally
            {
                // The guard is cleared in finally, so an exception leaves the method ready for the
                // next breakpoint event.
                evaluatingBreakPoints = false;
            }
        }
    }
}
