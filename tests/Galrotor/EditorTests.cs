/*
 * Tests the syntax-box editor control by hosting it in a shown form inside a WorkingDirectory and
 * checking the editor, its tab page, files on disk, settings and shared DataSet state. ShowEditor
 * builds the tab control and page that each test uses. Each test then loads, saves, backs up,
 * watches or sets breakpoints and checks the results. The breakpoint test fills the static DataSet
 * arrays before touching any breakpoint, because the editor reads slot and program-counter data
 * from them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galrotor;
using Xunit;

namespace Tests.Galrotor
{
    public class EditorTests
    {
        /// <summary>
        /// The editor is given its page in the constructor and is also placed on that page, so
        /// editor.TabPage and the tab title both refer to it.
        /// </summary>
        private static EditorSyntaxBoxControl ShowEditor(Form form)
        {
            var tabs = new TabControl { Dock = DockStyle.Fill };
            var page = new TabPage();
            var editor = new EditorSyntaxBoxControl(page, "program 1") { Dock = DockStyle.Fill };
            page.Controls.Add(editor);
            tabs.TabPages.Add(page);
            form.Controls.Add(tabs);
            form.Show();
            return editor;
        }

        [Fact]
        public void LoadAndSaveFollowTheFileTabAndRecentFiles()
        {
            using (var directory = new WorkingDirectory())
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                var page = editor.TabPage;
                var path = directory.Write("a.st4", "MOVE 1");

                editor.LoadFile(path);
                Assert.Equal(path, editor.FilePath);
                Assert.Equal("a.st4", editor.FileName);
                Assert.Equal("a.st4", page.Text);
                Assert.Equal(path, page.ToolTipText);
                Assert.Equal("MOVE 1", editor.Text);
                Assert.False(editor.ReadOnly);

                // An edit appends " *" to the tab title until a save clears Modified.
                editor.Text = "MOVE 2";
                Assert.Equal("a.st4 *", page.Text);
                var copy = Path.Combine(directory.FullPath, "b.st3");
                // Saving under a new path retitles the tab and adds that path to recent files
                // after the loaded one.
                Assert.True(editor.SaveFile(copy));
                Assert.Equal("MOVE 2", File.ReadAllText(copy));
                Assert.Equal("b.st3", page.Text);
                Assert.False(editor.Modified);
                Assert.Equal(new[] { path, copy }, App.Settings.RecentFiles);

                // A read-only file on disk makes the loaded editor read-only, and EditorReadOnly
                // keeps it read-only even for the writable copy until it is cleared.
                File.SetAttributes(path, FileAttributes.ReadOnly);
                editor.LoadFile(path);
                Assert.True(editor.ReadOnly);
                editor.EditorReadOnly = true;
                editor.LoadFile(copy);
                Assert.True(editor.ReadOnly);
                editor.EditorReadOnly = false;
                Assert.False(editor.ReadOnly);
            }
        }

        [Fact]
        public void BackupIsWrittenByTheTimerAndOfferedOnlyWhenNewerAndDifferent()
        {
            using (var directory = new WorkingDirectory())
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                var path = directory.Write("a.st4", "MOVE 1");
                editor.LoadFile(path);
                // Just after loading, with no edit yet, no backup is offered.
                Assert.Null(editor.ReadBackupFile());

                editor.Text = "MOVE 2";
                // The private timer handler is invoked directly and writes the current text to
                // path + ".bak".
                Ui.Call(editor, "timerBackup_Tick", null, EventArgs.Empty);
                var backup = path + ".bak";
                Assert.Equal("MOVE 2", File.ReadAllText(backup));
                // Backdating the original makes the backup newer, so its text is offered.
                File.SetLastWriteTime(path, DateTime.Now.AddMinutes(-1));
                Assert.Equal("MOVE 2", editor.ReadBackupFile());

                // A backup older than the file is not offered, nor is a newer one whose text
                // equals the unsaved file's "MOVE 1".
                File.SetLastWriteTime(backup, DateTime.Now.AddMinutes(-2));
                Assert.Null(editor.ReadBackupFile());
                File.WriteAllText(backup, "MOVE 1");
                Assert.Null(editor.ReadBackupFile());
            }
        }

        [Fact]
        public void FileChangedIsRaisedForOutsideChangesOnly()
        {
            using (var directory = new WorkingDirectory())
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                var path = directory.Write("a.st4", "MOVE 1");
                editor.LoadFile(path);
                var changes = 0;
                editor.FileChanged += (s, e) => changes++;

                editor.Text = "MOVE 2";
                // A null path saves over the loaded file, and that save must not raise FileChanged
                // within 1500 ms.
                editor.SaveFile(null);
                Ui.PumpUntil(() => changes > 0, 1500);
                Assert.Equal(0, changes);

                // After a short pause, an outside append and then a deletion must each raise
                // FileChanged within 5000 ms.
                System.Threading.Thread.Sleep(20);
                File.AppendAllText(path, "\nWAIT");
                Ui.PumpUntil(() => changes > 0, 5000);
                Assert.True(changes > 0);
                changes = 0;
                File.Delete(path);
                Ui.PumpUntil(() => changes > 0, 5000);
                Assert.True(changes > 0);
            }
        }

        [Fact]
        public void BreakpointsFollowTheControllerSlots()
        {
            using (new WorkingDirectory())
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                editor.Text = string.Join("\r\n", Enumerable.Range(1, 8).Select(n => "MOVE " + n));
                // As a compiler fills them: rows 0..6 may break, row 7 may not; row ix runs at
                // program counter 100 + ix, both stored at index ix + 1.
                for (var ix = 0; ix < 8; ix++)
                {
                    DataSet.bpEnbLines[ix + 1] = ix < 7 ? 1 : 0;
                    DataSet.bpPrgCtr[ix + 1] = 100 + ix;
                }
                // All five controller slots start empty, marked 65535.
                for (var slot = 0; slot < 5; slot++)
                    DataSet.bpLines[slot] = 65535;
                DataSet.bpIndexOld = 0;
                DataSet.com_TxState = 1;

                // Row 7 has enable flag 0, so the breakpoint is refused and com_TxState stays 1.
                editor.Document[7].Breakpoint = true;
                Assert.False(editor.Document[7].Breakpoint);
                Assert.Equal(1u, DataSet.com_TxState);

                // Slots fill in toggle order with 100 + row, giving 102, 100, 101, 103, 104. Row 5
                // finds no free slot and is refused, and com_TxState becomes 14.
                foreach (var row in new[] { 2, 0, 1, 3, 4, 5 })
                    editor.Document[row].Breakpoint = true;
                Assert.Equal(new[] { 102, 100, 101, 103, 104 }, DataSet.bpLines);
                Assert.Equal(5, DataSet.bpIndex);
                Assert.False(editor.Document[5].Breakpoint);
                Assert.Equal(14u, DataSet.com_TxState);

                // Clearing row 2 empties only its slot 0 and leaves the others in place, so
                // bpIndex drops to 4.
                editor.Document[2].Breakpoint = false;
                Assert.Equal(new[] { 65535, 100, 101, 103, 104 }, DataSet.bpLines);
                Assert.Equal(4, DataSet.bpIndex);

                // With bpIndexOld 4, EvaluateBreakPoints(true) clears every row and slot, resets
                // bpIndex to 0 and sets com_TxState to 14.
                DataSet.bpIndexOld = 4;
                DataSet.com_TxState = 1;
                editor.EvaluateBreakPoints(true);
                Assert.All(Enumerable.Range(0, 8), row => Assert.False(editor.Document[row].Breakpoint));
                Assert.All(DataSet.bpLines, line => Assert.Equal(65535, line));
                Assert.Equal(0, DataSet.bpIndex);
                Assert.Equal(14u, DataSet.com_TxState);
            }
        }
    }
}
