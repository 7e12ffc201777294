/*
 * Runs the editor's main window. The constructor reads settings, builds the menus, wires
 * drag-and-drop and reopens the files listed in the settings; OnFormClosing writes the open and
 * active files back. Each tab holds one EditorSyntaxBoxControl, and Editors and ActiveEditor find
 * editors by looking inside the tab pages rather than keeping a list, so adding or removing a tab
 * page is the only bookkeeping. Opening goes through OpenFile, saving through Save and SaveTo, and
 * closing through ConfirmClose. UpdateTitle runs after each of these to show the active file and
 * its modified mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using lanviTor.Infrastructure;
using lanviTor.Windows;

namespace Galrotor
{
    /// <summary>
    /// The main window: one EditorSyntaxBoxControl per tab, the file, options and driver menus.
    /// </summary>
    public class Velvilor4MainForm : Form
    {
        private readonly TabControl tabControl = new TabControl { Dock = DockStyle.Fill };
        private readonly ToolStripMenuItem recentFilesMenuItem = new ToolStripMenuItem("Recent files");
        private readonly ToolStripMenuItem readOnlyMenuItem = new ToolStripMenuItem("Read only") { CheckOnClick = true };
        private readonly ToolStripMenuItem highlightingMenuItem = new ToolStripMenuItem("Syntax highlighting") { CheckOnClick = true, Checked = true };
        private readonly ToolStripMenuItem turkishMenuItem = new ToolStripMenuItem("Türkçe");
        private readonly ToolStripMenuItem englishMenuItem = new ToolStripMenuItem("English");
        /// <summary>
        /// Counts new tabs to name them and only ever grows; after "program 2" is closed, the next
        /// new tab is still "program 3".
        /// </summary>
        private int newFileCount;
        /// <summary>
        /// Set while the reload question is open, so FileChanged events that arrive during it are
        /// dropped.
        /// </summary>
        private bool askingReload;
        /// <summary>
        /// The single parameters window; it stays null until the first ShowParam.
        /// </summary>
        private Param param;

        public Velvilor4MainForm()
        {
            // Settings are read first because the language, the open files and the editor options
            // below all come from them.
            App.ReadSettings();
            Size = new System.Drawing.Size(900, 650);

            var fileMenu = new ToolStripMenuItem("File");
            fileMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                new ToolStripMenuItem("New", null, (s, e) => NewTab(), Keys.Control | Keys.N),
                new ToolStripMenuItem("Open...", null, (s, e) => OpenWithDialog(), Keys.Control | Keys.O),
                new ToolStripMenuItem("Save", null, (s, e) => Save(ActiveEditor), Keys.Control | Keys.S),
                new ToolStripMenuItem("Save As...", null, (s, e) => SaveAs(ActiveEditor)),
                new ToolStripMenuItem("Close", null, (s, e) => CloseTab(ActiveEditor), Keys.Control | Keys.W),
                new ToolStripSeparator(),
                recentFilesMenuItem,
                new ToolStripSeparator(),
                new ToolStripMenuItem("Exit", null, (s, e) => Close())
            });
            // The menu is rebuilt on each opening so that changes to the recent list since the
            // last look show up.
            fileMenu.DropDownOpening += (s, e) => UpdateRecentFilesMenu();
            UpdateRecentFilesMenu();

            // These options apply to every open tab at once, and AddTab copies the same check
            // states into each new tab.
            readOnlyMenuItem.CheckedChanged += (s, e) => ForEachEditor(editor => editor.EditorReadOnly = readOnlyMenuItem.Checked);
            highlightingMenuItem.CheckedChanged += (s, e) => ForEachEditor(editor => editor.EditorEnableSyntaxHighlighting = highlightingMenuItem.Checked);
            turkishMenuItem.Click += (s, e) => SetLanguage(Language.Turkish);
            englishMenuItem.Click += (s, e) => SetLanguage(Language.English);
            var languageMenu = new ToolStripMenuItem("Language", null, turkishMenuItem, englishMenuItem);
            var optionsMenu = new ToolStripMenuItem("Options", null, readOnlyMenuItem, highlightingMenuItem, languageMenu);
            // Checks the saved language's menu item; SetLanguage also writes the settings back.
            SetLanguage(App.Settings.SelectedLanguage);

            var driverMenu = new ToolStripMenuItem("Driver", null,
                new ToolStripMenuItem("Parameters...", null, (s, e) => ShowParam()),
                new ToolStripMenuItem("Clear breakpoints", null, (s, e) => { if (ActiveEditor != null) ActiveEditor.EvaluateBreakPoints(true); }));

            var menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { fileMenu, optionsMenu, driverMenu });
            // The tab control is added before the menu, so the menu strip docks to the top first
            // and the tabs fill the rest.
            Controls.Add(tabControl);
            Controls.Add(menu);
            MainMenuStrip = menu;
            tabControl.SelectedIndexChanged += (s, e) => UpdateTitle();

            var dropHandler = new FileDragDropHandler(new Control[] { this, tabControl }, false, EditorSyntaxBoxControl.AcceptableFileExtensions);
            dropHandler.FileDragDrop += (s, e) => { foreach (var file in e.FileNames) OpenFile(file); };
            // DropHandler must be set before the OpenFile calls below, because AddTab registers
            // each new editor with it.
            DropHandler = dropHandler;
            AllowDrop = true;
            tabControl.AllowDrop = true;

            // Only files that still exist are reopened; ToList takes the list before any file is
            // opened.
            foreach (var file in App.Settings.OpenFiles.Where(File.Exists).ToList())
            {
                OpenFile(file);
            }

            // The saved active file is matched with PathComparer, the same comparison OpenFile
            // uses to find a file that is already open.
            var active = Editors.FirstOrDefault(editor => PathComparer.Default.Equals(editor.FilePath, App.Settings.ActiveFile));
            if (active != null)
            {
                tabControl.SelectedTab = active.TabPage;
            }

            // If nothing was reopened, an empty tab is made so the window never starts without an
            // editor.
            if (tabControl.TabCount == 0)
            {
                NewTab();
            }

            UpdateTitle();
        }

        internal FileDragDropHandler DropHandler { get; private set; }

        internal IEnumerable<EditorSyntaxBoxControl> Editors
        {
            // Returns a fresh list, so callers may close tabs or dispose editors while looping
            // over it.
            get { return tabControl.TabPages.Cast<TabPage>().Select(page => page.Controls.OfType<EditorSyntaxBoxControl>().FirstOrDefault()).Where(editor => editor != null).ToList(); }
        }

        internal EditorSyntaxBoxControl ActiveEditor
        {
            // Null when no tab is selected or the selected tab holds no editor; Save, SaveAs and
            // CloseTab return early on null.
            get { return tabControl.SelectedTab != null ? tabControl.SelectedTab.Controls.OfType<EditorSyntaxBoxControl>().FirstOrDefault() : null; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Backups are recovered once the window is shown, so the questions appear over a
            // visible window.
            RecoverTempBackups();
        }

        internal EditorSyntaxBoxControl NewTab()
        {
            newFileCount++;
            return AddTab("program " + newFileCount);
        }

        private EditorSyntaxBoxControl AddTab(string unsavedName)
        {
            var tabPage = new TabPage();
            // The editor keeps its TabPage, which is how OpenFile, ConfirmClose and CloseTab find
            // the tab to select or remove.
            var editor = new EditorSyntaxBoxControl(tabPage, unsavedName) { Dock = DockStyle.Fill };
            editor.FontName = App.Settings.EditorFontName;
            editor.FontSize = App.Settings.EditorFontSize;
            editor.TabSize = App.Settings.TabSize;
            editor.EditorReadOnly = readOnlyMenuItem.Checked;
            editor.EditorEnableSyntaxHighlighting = highlightingMenuItem.Checked;
            editor.FileChanged += editor_FileChanged;
            editor.Document.ModifiedChanged += (s, e) => UpdateTitle();
            tabPage.Text = editor.FileNameOrUnsaved;
            tabPage.Controls.Add(editor);
            tabControl.TabPages.Add(tabPage);
            tabControl.SelectedTab = tabPage;
            // Registered so that files dropped onto the editor itself also open; CloseTab removes
            // it again.
            DropHandler.AddControlToHandle(editor);
            editor.StartBackupFile();
            UpdateTitle();
            return editor;
        }

        /// <summary>
        /// Opens a file in its own tab; a file already open only selects its tab. A newer backup
        /// that differs from the file is offered, and taking it leaves the tab modified.
        /// </summary>
        internal void OpenFile(string path)
        {
            var open = Editors.FirstOrDefault(editor => PathComparer.Default.Equals(editor.FilePath, path));
            if (open != null)
            {
                tabControl.SelectedTab = open.TabPage;
                return;
            }

            var current = ActiveEditor;
            // An untouched, empty, unsaved tab is reused instead of adding a new one. For example,
            // opening a file right after launch replaces "program 1" rather than leaving it beside
            // the file.
            var target = current != null && string.IsNullOrEmpty(current.FilePath) && !current.Modified && current.Text.Length == 0 ? current : AddTab(Path.GetFileName(path));
            try
            {
                // BeginLoading comes before LoadFile, and every way out of this method ends in
                // either EndLoading or CloseTab.
                target.BeginLoading();
                target.LoadFile(path);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot open " + path, ex);
                MessageBox.Show(this, ex.Message, App.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The empty tab that was reused stays; one made for this file goes.
                if (target == current)
                {
                    target.EndLoading(true);
                }
                else
                {
                    CloseTab(target);
                }

                return;
            }

            // ReadBackupFile stops the backup timer, so the backup is read before it starts.
            var backup = target.ReadBackupFile();
            // Declining keeps the text loaded from disk; either way EndLoading follows.
            if (backup != null && Ask(Localized("A newer backup of this file exists. Restore it?", "Bu dosyanın daha yeni bir yedeği var. Geri yüklensin mi?"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                target.Text = backup;
            }

            target.EndLoading(true);
            UpdateTitle();
        }

        private void OpenWithDialog()
        {
            using (var dialog = new OpenFileDialog { Filter = FileFilter, Multiselect = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (var file in dialog.FileNames)
                    {
                        OpenFile(file);
                    }
                }
            }
        }

        /// <summary>
        /// Built from the editor's extension list; for example, ["a","b"] gives "Script files
        /// (*.a;*.b)|*.a;*.b|All files (*.*)|*.*".
        /// </summary>
        private static string FileFilter
        {
            get
            {
                var patterns = string.Join(";", EditorSyntaxBoxControl.AcceptableFileExtensions.Select(e => "*." + e));
                return "Script files (" + patterns + ")|" + patterns + "|All files (*.*)|*.*";
            }
        }

        internal bool Save(EditorSyntaxBoxControl editor)
        {
            if (editor == null)
            {
                return false;
            }

            // A file that was never saved has no path and goes through the dialog; otherwise
            // SaveTo is called with a null path.
            return string.IsNullOrEmpty(editor.FilePath) ? SaveAs(editor) : SaveTo(editor, null);
        }

        private bool SaveAs(EditorSyntaxBoxControl editor)
        {
            if (editor == null)
            {
                return false;
            }

            using (var dialog = new SaveFileDialog { Filter = FileFilter, FileName = editor.FileNameOrUnsaved })
            {
                // Cancelling the dialog returns false without saving, and ConfirmClose treats that
                // as a cancelled close.
                return dialog.ShowDialog(this) == DialogResult.OK && SaveTo(editor, dialog.FileName);
            }
        }

        /// <summary>
        /// Returns false on any exception after logging and showing it, so a failed save also stops
        /// a close.
        /// </summary>
        internal bool SaveTo(EditorSyntaxBoxControl editor, string path)
        {
            try
            {
                editor.SaveFile(path);
                UpdateTitle();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot save " + path, ex);
                MessageBox.Show(this, ex.Message, App.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Asks Save / Don't save / Cancel for a modified editor; false means the user cancelled.
        /// </summary>
        private bool ConfirmClose(EditorSyntaxBoxControl editor)
        {
            if (editor == null || !editor.Modified)
            {
                return true;
            }

            // The tab is selected so the user can see which text the question is about.
            tabControl.SelectedTab = editor.TabPage;
            switch (Ask(Localized("Save changes to ", "Değişiklikler kaydedilsin mi: ") + editor.FileNameOrUnsaved + "?", MessageBoxButtons.YesNoCancel))
            {
                case DialogResult.Yes:
                    // Yes allows the close only if the save succeeds; a failed or cancelled save
                    // keeps the tab open.
                    return Save(editor);
                case DialogResult.No:
                    return true;
                default:
                    return false;
            }
        }

        internal void CloseTab(EditorSyntaxBoxControl editor)
        {
            if (editor == null || !ConfirmClose(editor))
            {
                return;
            }

            var tabPage = editor.TabPage;
            // The editor is unregistered from the drop handler that AddTab added it to, then taken
            // out of the tab control before both are disposed.
            DropHandler.RemoveControlToHandle(editor);
            tabControl.TabPages.Remove(tabPage);
            editor.Dispose();
            tabPage.Dispose();
            UpdateTitle();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // The questions below select the tab they ask about.
            var active = ActiveEditor;
            // Any stops at the first cancelled question, so later tabs are not asked and the
            // window stays open; editors saved by earlier answers stay saved.
            if (e.Cancel || Editors.Any(editor => !ConfirmClose(editor)))
            {
                e.Cancel = true;
                return;
            }

            // Only tabs with a non-empty path are listed, so unsaved tabs are not reopened next
            // time.
            App.Settings.OpenFiles = Editors.Select(editor => editor.FilePath).Where(path => path.Length > 0).ToList();
            App.Settings.ActiveFile = active != null ? active.FilePath : null;
            App.SaveSettings();
            foreach (var editor in Editors)
            {
                editor.Dispose();
            }
        }

        private void editor_FileChanged(object sender, EventArgs e)
        {
            // One outside write can raise several events; those arriving while the question is
            // open belong to it.
            if (askingReload)
            {
                return;
            }

            var editor = (EditorSyntaxBoxControl)sender;
            // The question mentions a deletion when the file is gone, and the reload happens only
            // if the file exists when the user answers.
            var question = File.Exists(editor.FilePath)
                ? Localized("The file was changed outside. Reload it?", "Dosya dışarıda değiştirildi. Yeniden yüklensin mi?")
                : Localized("The file was deleted outside. Reload it?", "Dosya dışarıda silindi. Yeniden yüklensin mi?");
            // The flag is cleared in finally, so an exception while reloading does not block later
            // change notices.
            askingReload = true;
            try
            {
                if (Ask(editor.FileName + ": " + question, MessageBoxButtons.YesNo) == DialogResult.Yes && File.Exists(editor.FilePath))
                {
                    editor.BeginLoading();
                    editor.LoadFile(editor.FilePath);
                    editor.EndLoading(true);
                }
            }
            finally
            {
                askingReload = false;
            }
        }

        /// <summary>
        /// The parameters window keeps its boxes in DataSet, so there is one: an open one is
        /// brought to the front.
        /// </summary>
        private void ShowParam()
        {
            // A closed window is disposed, so a new one is made rather than shown again.
            if (param == null || param.IsDisposed)
            {
                param = new Param();
                param.Show(this);
            }
            else
            {
                param.Activate();
            }
        }

        private void UpdateRecentFilesMenu()
        {
            recentFilesMenuItem.DropDownItems.Clear();
            // Reversed so the last entry of RecentFiles comes first in the menu; each item's
            // handler captures its own path.
            foreach (var file in Enumerable.Reverse(App.Settings.RecentFiles).ToList())
            {
                var path = file;
                recentFilesMenuItem.DropDownItems.Add(path, null, (s, e) => OpenRecentFile(path));
            }

            recentFilesMenuItem.Enabled = recentFilesMenuItem.DropDownItems.Count > 0;
        }

        internal void OpenRecentFile(string path)
        {
            // A missing file is removed from the recent list, so the next rebuild of the menu
            // leaves it out.
            if (!File.Exists(path))
            {
                MessageBox.Show(this, Localized("File not found: ", "Dosya bulunamadı: ") + path, App.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                App.Settings.RemoveFromRecentFiles(path);
                return;
            }

            OpenFile(path);
        }

        /// <summary>
        /// Temp backups left by a crash are offered in new unsaved tabs; each file is deleted once
        /// offered.
        /// </summary>
        private void RecoverTempBackups()
        {
            // A null result from GetTempBackupFiles counts as no files.
            foreach (var file in EditorSyntaxBoxControl.GetTempBackupFiles() ?? new string[0])
            {
                try
                {
                    var text = File.ReadAllText(file);
                    // The file is deleted before the question, so a declined backup is gone for
                    // good.
                    File.Delete(file);
                    if (text.Length > 0 && Ask(Localized("Recover a program that was not saved?", "Kaydedilmemiş bir program kurtarılsın mı?"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        NewTab().Text = text;
                    }
                }
                catch (Exception ex)
                {
                    // A backup that cannot be read or deleted is logged and skipped, and the
                    // remaining ones are still offered.
                    Logger.Warning("Cannot recover " + file, ex);
                }
            }
        }

        private void SetLanguage(Language language)
        {
            App.Settings.SelectedLanguage = language;
            turkishMenuItem.Checked = language == Language.Turkish;
            englishMenuItem.Checked = language == Language.English;
            App.SaveSettings();
        }

        private void ForEachEditor(Action<EditorSyntaxBoxControl> action)
        {
            foreach (var editor in Editors)
            {
                action(editor);
            }
        }

        private void UpdateTitle()
        {
            var editor = ActiveEditor;
            // A modified file gives the product, " - ", its path with " *", " - " and the version;
            // with no editor the middle part is empty.
            var file = editor != null ? editor.FilePathOrUnsaved + (editor.Modified ? " *" : string.Empty) : string.Empty;
            Text = App.ProductName + " - " + file + " - " + DataSet.ver_string;
        }

        private static string Localized(string english, string turkish)
        {
            // Any language other than English gets the Turkish text.
            return App.Settings.SelectedLanguage == Language.English ? english : turkish;
        }

        private DialogResult Ask(string question, MessageBoxButtons buttons)
        {
            return MessageBox.Show(this, question, App.ProductName, buttons, MessageBoxIcon.Question);
        }
    }
}
