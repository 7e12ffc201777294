/*
 * Tests for the main editor window drive it through its public tab methods. Where a step would
 * show a modal dialog, they answer it in advance through Ui.WhenDialogShown and follow the step
 * with Ui.ThrowIfFailed. Each test runs inside a WorkingDirectory, so App.Settings starts from
 * defaults and the settings file lands in a temp folder. Settings are re-read with
 * App.ReadSettings to check what the window stored when it closed. Changes made to a file from
 * outside are awaited with Ui.PumpUntil, which keeps messages flowing until the editor shows the
 * new text or the timeout passes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galrotor;
using Xunit;

namespace Tests.Galrotor
{
    public class MainWindowTests
    {
        [Fact]
        public void StartRestoresOpenFilesAndExitStoresThem()
        {
            using (var directory = new WorkingDirectory())
            {
                var first = directory.Write("a.st4", "MOVE 1");
                var second = directory.Write("b.txt", "WAIT");
                var third = Path.Combine(directory.FullPath, "c.st3");
                // gone.st4 is never written, so the restore must skip it; only the first two files
                // come back as tabs, in their stored order.
                App.Settings.OpenFiles.AddRange(new[] { first, second, Path.Combine(directory.FullPath, "gone.st4") });
                App.Settings.ActiveFile = first;
                App.SaveSettings();

                using (var form = new Velvilor4MainForm())
                {
                    Assert.Equal(new[] { first, second }, form.Editors.Select(editor => editor.FilePath));
                    Assert.Equal(first, form.ActiveEditor.FilePath);
                    Assert.Equal("MOVE 1", form.ActiveEditor.Text);
                    Assert.Contains("a.st4", form.Text);

                    // A tab with no file shows the numbered placeholder name "program 1" until it
                    // is saved.
                    var created = form.NewTab();
                    Assert.Equal("program 1", created.FileNameOrUnsaved);
                    created.Text = "NEW";
                    Assert.True(form.SaveTo(created, third));
                    Assert.Equal("NEW", File.ReadAllText(third));
                    // Opening a file that already has a tab switches to that tab rather than
                    // adding another, so b.txt becomes active.
                    form.OpenFile(second);
                    Assert.Equal(second, form.ActiveEditor.FilePath);
                    // Closing the a.st4 tab leaves b.txt and the newly saved c.st3, so exactly
                    // those two, with b.txt active, are expected in the stored settings.
                    form.CloseTab(form.Editors.First());
                    form.Show();
                    form.Close();
                }

                App.ReadSettings();
                Assert.Equal(new[] { second, third }, App.Settings.OpenFiles);
                Assert.Equal(second, App.Settings.ActiveFile);
            }
        }

        /// <summary>
        /// Registers the result the next dialog will close with; it has to be called before the
        /// step that shows the dialog.
        /// </summary>
        private static void Answer(DialogResult result)
        {
            Ui.WhenDialogShown(dialog => dialog.DialogResult = result);
        }

        /// <summary>
        /// Reads the private timerBackup field by reflection, so renaming that field or changing
        /// its type breaks this helper; the timer's Enabled flag is taken as "backups are running".
        /// </summary>
        private static bool BackupsRun(EditorSyntaxBoxControl editor)
        {
            var timer = (Timer)typeof(EditorSyntaxBoxControl).GetField("timerBackup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
            return timer.Enabled;
        }

        [Fact]
        public void NewAndOpenedTabsAreBackedUpAndAFailedOpenLeavesNoTab()
        {
            using (var directory = new WorkingDirectory())
            using (var form = new Velvilor4MainForm())
            {
                form.Show();
                // The empty tab that exists after Show already has its backup timer running.
                Assert.True(BackupsRun(form.ActiveEditor));
                form.OpenFile(directory.Write("a.st4", "MOVE 1"));
                // Opening a file into the untouched first tab reuses that tab, so there is still a
                // single editor.
                Assert.True(BackupsRun(form.Editors.Single()));

                // Opening a missing file shows an error dialog, closed here with OK, and must not
                // leave an extra tab behind.
                Answer(DialogResult.OK);
                form.OpenFile(Path.Combine(directory.FullPath, "gone.st4"));
                Ui.ThrowIfFailed();
                Assert.Single(form.Editors);
            }
        }

        [Fact]
        public void ExitStoresTheFileThatWasActiveBeforeTheQuestions()
        {
            using (var directory = new WorkingDirectory())
            {
                var active = directory.Write("p.st4", "MOVE 1");
                using (var form = new Velvilor4MainForm())
                {
                    form.OpenFile(active);
                    // This new tab has unsaved text, so closing the form asks about it before
                    // exiting.
                    form.NewTab().Text = "MOVE 2";
                    form.OpenFile(directory.Write("q.txt", "WAIT"));
                    // Reopening p.st4 switches back to its existing tab, making it the active file
                    // at the moment the form is closed.
                    form.OpenFile(active);
                    form.Show();
                    // No declines saving the modified new tab, so the close goes ahead and
                    // settings are written.
                    Answer(DialogResult.No);
                    form.Close();
                    Ui.ThrowIfFailed();
                }

                App.ReadSettings();
                Assert.Equal(active, App.Settings.ActiveFile);
            }
        }

        [Fact]
        public void ParametersMenuKeepsOneWorkingWindow()
        {
            using (new WorkingDirectory())
            using (var form = new Velvilor4MainForm())
            {
                form.Show();
                // Menus are found by their visible captions, so renaming "Driver" or
                // "Parameters..." breaks this test.
                var driverMenu = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(item => item.Text == "Driver");
                var parameters = driverMenu.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "Parameters...");
                parameters.PerformClick();
                // DoEvents lets the new window finish showing so it appears in
                // Application.OpenForms.
                Application.DoEvents();
                var first = Application.OpenForms.OfType<Param>().Single();
                parameters.PerformClick();
                Application.DoEvents();
                // A second click brings back the same Param window instead of opening another one.
                Assert.Same(first, Application.OpenForms.OfType<Param>().Single());

                var box = DataSet.tbox_prm9_20[0];
                Assert.Same(first, box.FindForm());
                // Entering a value and pressing Enter marks the box red, as ParamTests also checks
                // in more detail.
                box.Text = "12";
                Ui.Call(box, "OnKeyUp", new KeyEventArgs(Keys.Enter));
                Assert.Equal(Color.Red, box.BackColor);

                first.Close();
                // Once the first window is closed, the menu creates a fresh Param, which the using
                // block then disposes.
                parameters.PerformClick();
                Application.DoEvents();
                using (var second = Application.OpenForms.OfType<Param>().Single())
                {
                    Assert.NotSame(first, second);
                }
            }
        }

        [Fact]
        public void OutsideChangeAfterSaveAsIsOffered()
        {
            using (var directory = new WorkingDirectory())
            using (var form = new Velvilor4MainForm())
            {
                form.Show();
                form.OpenFile(directory.Write("a.st4", "MOVE 1"));
                var editor = form.ActiveEditor;
                // After Save As the editor's path is b.st4, so the outside change below is made to
                // the new file.
                Assert.True(form.SaveTo(editor, Path.Combine(directory.FullPath, "b.st4")));

                // Yes accepts the reload offer that follows the outside write.
                Answer(DialogResult.Yes);
                System.Threading.Thread.Sleep(20);
                File.WriteAllText(editor.FilePath, "MOVE 2");
                // Waits up to 5000 ms while pumping messages, because the change is only picked up
                // while the UI loop runs.
                Ui.PumpUntil(() => editor.Text == "MOVE 2", 5000);
                Ui.ThrowIfFailed();
                Assert.Equal("MOVE 2", editor.Text);
            }
        }

        [Fact]
        public void DroppedFilesOpenWithTheirBackupAndChangesAreConfirmed()
        {
            using (var directory = new WorkingDirectory())
            using (var form = new Velvilor4MainForm())
            {
                form.Show();
                var script = directory.Write("a.st4", "MOVE 1");
                // b.exe is dropped together with the script but gets no tab, as the single editor
                // afterwards shows.
                var other = directory.Write("b.exe", "");
                File.WriteAllText(script + ".bak", "MOVE 2");
                // Setting the script one minute back makes its .bak copy the newer file.
                File.SetLastWriteTime(script, DateTime.Now.AddMinutes(-1));

                // The empty first tab takes the dropped script; the newer backup is taken.
                Answer(DialogResult.Yes);
                var data = new DataObject(DataFormats.FileDrop, new[] { script, other });
                Ui.Call(form.ActiveEditor, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None));
                Ui.ThrowIfFailed();
                var editor = form.Editors.Single();
                Assert.Equal(script, editor.FilePath);
                Assert.Equal("MOVE 2", editor.Text);
                // The text came from the backup and not from disk, so the editor counts as
                // modified.
                Assert.True(editor.Modified);

                // Cancel on the save question keeps the tab open.
                Answer(DialogResult.Cancel);
                form.CloseTab(editor);
                Assert.Same(editor, form.Editors.Single());
                // Saving writes the backup's text into the script itself.
                Assert.True(form.Save(editor));
                Assert.Equal("MOVE 2", File.ReadAllText(script));

                // A change made outside is offered for reloading.
                Answer(DialogResult.Yes);
                System.Threading.Thread.Sleep(20);
                File.WriteAllText(script, "MOVE 3");
                Ui.PumpUntil(() => editor.Text == "MOVE 3", 5000);
                Ui.ThrowIfFailed();
                Assert.Equal("MOVE 3", editor.Text);

                editor.Text = "MOVE 4";
                // No discards MOVE 4, so the file on disk keeps the reloaded MOVE 3.
                Answer(DialogResult.No);
                form.CloseTab(editor);
                Assert.Empty(form.Editors);
                Assert.Equal("MOVE 3", File.ReadAllText(script));

                App.Settings.RecentFiles.Add(other + ".gone");
                // OK closes the error shown for the missing recent file.
                Answer(DialogResult.OK);
                form.OpenRecentFile(other + ".gone");
                Ui.ThrowIfFailed();
                // The missing entry has been removed from the recent list, leaving only the script
                // opened earlier in this test.
                Assert.Equal(new[] { script }, App.Settings.RecentFiles);
            }
        }
    }
}
