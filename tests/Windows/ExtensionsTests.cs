/*
 * Tests the lanviTor.Windows extensions and editors that sit around standard WinForms controls.
 * They cover data grid columns with colour and numeric editing controls, a file drag-and-drop
 * handler and form and form-base helpers. They also cover property-grid type editors, tool strip
 * hosts, list view helpers, an image save dialog and smaller helpers. The type editors run without
 * a property grid through two stubs. EditorService is both service provider and editor service and
 * forwards dialogs and drop-downs to delegates each test sets; Context exposes Form's Text
 * property descriptor. NumericTextComparer, at the end, lets a list view test compare cells as
 * integers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using lanviTor.Infrastructure;
using lanviTor.Windows;
using Xunit;

namespace Tests.Windows
{
    public class ExtensionsTests
    {
        [Fact]
        public void DataGridViewColourAndNumericColumnsEditThroughTheirControls()
        {
            using (var form = new Form())
            {
                // AllowUserToAddRows is off, so row 0 is the only row, and grid[0, 0] and grid[1,
                // 0] address the added data.
                var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
                grid.Columns.Add(new DataGridViewColorPickerColumn());
                // The numeric column is built with bounds 0 and 100, false and 2 decimal digits;
                // the editor below is given the same maximum and digit count.
                grid.Columns.Add(new DataGridViewNumericTextBoxColumn(0, 100, false, 2));
                // The row holds Color.Red in the colour column and 1.5 in the numeric column.
                grid.Rows.Add(Color.Red, 1.5);
                form.Controls.Add(grid);
                form.Show();

                // Mono's grid always edits text cells in its own text box, so the cells' editing
                // controls are driven here as the grid would drive them on Windows.
                var colourCell = grid[0, 0];
                // The editing control is created from the cell's EditType, as the grid would
                // create it, and then bound to the grid.
                var colourEditor = (IDataGridViewEditingControl)Activator.CreateInstance(colourCell.EditType);
                colourEditor.EditingControlDataGridView = grid;
                // The formatted value is shown in the control's inner TextBox.
                colourEditor.EditingControlFormattedValue = "Blue";
                Assert.Equal("Blue", Ui.Find<TextBox>((Control)colourEditor).Text);
                // The typed "0, 128, 0" comes back as the commit formatted value, which the cell
                // parses into a colour.
                Ui.Find<TextBox>((Control)colourEditor).Text = "0, 128, 0";
                var formatted = colourEditor.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit);
                colourCell.Value = colourCell.ParseFormattedValue(formatted, colourCell.InheritedStyle, null, null);
                // Colours are compared by ToArgb because Color equality also compares name state,
                // so a named colour and an ARGB-built one with the same components can differ.
                Assert.Equal(Color.FromArgb(0, 128, 0).ToArgb(), ((Color)colourCell.Value).ToArgb());
                // Text that is not a colour commits as "Black".
                colourEditor.EditingControlFormattedValue = "no colour";
                Assert.Equal("Black", colourEditor.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit));

                var numericCell = grid[1, 0];
                var numeric = (NumericTextBox)Activator.CreateInstance(numericCell.EditType);
                var numericEditor = (IDataGridViewEditingControl)numeric;
                // The numeric cell is made current before the editor is bound to the grid.
                grid.CurrentCell = numericCell;
                numericEditor.EditingControlDataGridView = grid;
                // The editor's limits mirror the column: maximum 100 and two decimal digits.
                numeric.MaxValue = 100;
                numeric.NumberOfDecimalDigits = 2;
                // "250" is above the maximum, so the value is clamped to 100, and the editor
                // reports a change to the grid.
                numericEditor.EditingControlFormattedValue = "250";
                Assert.Equal(100, numeric.Value);
                Assert.True(numericEditor.EditingControlValueChanged);
                formatted = numericEditor.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit);
                // The committed text parses back into the double 100.0, and the cell's inherited
                // format "0.##" shows at most two decimal places.
                numericCell.Value = numericCell.ParseFormattedValue(formatted, numericCell.InheritedStyle, null, null);
                Assert.Equal(100.0, numericCell.Value);
                Assert.Equal("0.##", numericCell.InheritedStyle.Format);
                // This column takes only its own cell type, so a check box template throws
                // InvalidCastException.
                Assert.Throws<InvalidCastException>(() => grid.Columns[1].CellTemplate = new DataGridViewCheckBoxCell());
            }
        }

        /// <summary>
        /// Empty subclasses show that a column's CellTemplate also accepts types derived from its
        /// own cell type.
        /// </summary>
        private class OwnColourCell : DataGridViewColorPickerCell { }

        private class OwnNumericCell : DataGridViewNumericTextBoxCell { }

        [Fact]
        public void ColumnsTakeTheirOwnCellsAndSubclassesOnly()
        {
            // Each column keeps a subclass template as given, but refuses a plain text box cell
            // with InvalidCastException.
            var colour = new DataGridViewColorPickerColumn { CellTemplate = new OwnColourCell() };
            Assert.IsType<OwnColourCell>(colour.CellTemplate);
            Assert.Throws<InvalidCastException>(() => colour.CellTemplate = new DataGridViewTextBoxCell());
            var numeric = new DataGridViewNumericTextBoxColumn { CellTemplate = new OwnNumericCell() };
            Assert.IsType<OwnNumericCell>(numeric.CellTemplate);
            Assert.Throws<InvalidCastException>(() => numeric.CellTemplate = new DataGridViewTextBoxCell());
        }

        [Fact]
        public void NumberPadDigitsStartEditingANumericCell()
        {
            var cell = new DataGridViewNumericTextBoxCell();
            // Number pad digits and the number pad decimal key start editing; Multiply and a
            // letter key do not.
            Assert.True(cell.KeyEntersEditMode(new KeyEventArgs(Keys.NumPad5)));
            Assert.True(cell.KeyEntersEditMode(new KeyEventArgs(Keys.Decimal)));
            Assert.False(cell.KeyEntersEditMode(new KeyEventArgs(Keys.Multiply)));
            Assert.False(cell.KeyEntersEditMode(new KeyEventArgs(Keys.A)));
        }

        [Fact]
        public void NumericGridEditorHandsOnTheValueWithinItsLimits()
        {
            using (var form = new Form())
            {
                var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
                // A column limited to 0..3000 with no decimal digits holds 1200.
                grid.Columns.Add(new DataGridViewNumericTextBoxColumn(0, 3000, false, 0));
                grid.Rows.Add(1200.0);
                form.Controls.Add(grid);
                form.Show();

                // The editing control is created from the cell's EditType and bound to the grid,
                // with the column's limits then set on it.
                var numeric = (NumericTextBox)Activator.CreateInstance(grid[0, 0].EditType);
                var editor = (IDataGridViewEditingControl)numeric;
                editor.EditingControlDataGridView = grid;
                numeric.MaxValue = 3000;
                numeric.NumberOfDecimalDigits = 0;
                // Typed keys reach the box's text without its Text setter, as SelectedText does.
                numeric.SelectAll();
                numeric.SelectedText = "5000";
                // Typing 5000 over the whole text is capped at 3000 when the value is committed.
                Assert.Equal("3000", editor.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit));
            }
        }

        [Fact]
        public void PrintWindowLeavesTheProcessRunning()
        {
            using (var form = new Form())
            using (var bitmap = new Bitmap(50, 50))
            {
                form.Show();
                // The window's image is copied into the 50×50 bitmap; the test has no assertion,
                // so getting to its end is the check.
                form.PrintWindow(bitmap);
                // Forcing a collection and waiting for finalizers makes any failure in the
                // finalizers of objects left by the call happen inside this test.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        [Fact]
        public void FileDragDropHandlerFiltersExpandsAndRaises()
        {
            // A fresh random directory under the temp path keeps runs apart; the finally block
            // removes it with its contents.
            var directory = Path.Combine(Path.GetTempPath(), "drop-" + Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            // The upper-case ST4 extension still matches "st4", so the match ignores case.
            var script = Path.Combine(directory, "a.ST4");
            var other = Path.Combine(directory, "b.exe");
            var folder = Path.Combine(directory, "sub");
            Directory.CreateDirectory(folder);
            var inner = Path.Combine(folder, "c.txt");
            foreach (var file in new[] { script, other, inner })
                File.WriteAllText(file, "x");
            try
            {
                using (var control = new Panel())
                {
                    // The handler watches the panel and accepts only .st4 and .txt files.
                    var handler = new FileDragDropHandler(control, false, new[] { "st4", "txt" });
                    string[] dropped = null;
                    var before = 0;
                    handler.BeforeDragDrop += (s, e) => before++;
                    handler.FileDragDrop += (s, e) => dropped = e.FileNames;
                    Assert.True(handler.IsFileExtensionAcceptable("x.txt"));
                    Assert.False(handler.IsFileExtensionAcceptable("x.exe"));

                    // The drop carries a matching file, a non-matching .exe and a folder.
                    var data = new DataObject(DataFormats.FileDrop, new[] { script, other, folder });
                    var enter = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                    Ui.Call(control, "OnDragEnter", enter);
                    // Drag enter offers Copy because the data holds acceptable files.
                    Assert.Equal(DragDropEffects.Copy, enter.Effect);
                    Ui.Call(control, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None));
                    // The .exe is left out and the folder is replaced by the matching file inside
                    // it, giving script then inner; BeforeDragDrop was raised once before.
                    Assert.Equal(new[] { script, inner }, dropped);
                    Assert.Equal(1, before);

                    // With only one file allowed, drag enter for this three-entry drop offers
                    // None, yet a drop still raises FileDragDrop with just the first acceptable
                    // file.
                    handler.AllowOnlyOneFile = true;
                    enter = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                    Ui.Call(control, "OnDragEnter", enter);
                    Assert.Equal(DragDropEffects.None, enter.Effect);
                    Ui.Call(control, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None));
                    Assert.Equal(new[] { script }, dropped);

                    // Without an extension list, any file is acceptable.
                    handler.AcceptableFileExtensions = null;
                    Assert.True(handler.IsFileExtensionAcceptable(other));
                    // Removing the panel leaves the handler with no controls.
                    handler.RemoveControlToHandle(control);
                    Assert.Empty(handler.ControlsToHandle);
                }
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void FormHelpers()
        {
            using (var owner = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 100, 400, 300) })
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Size = new Size(200, 100) })
            {
                owner.Show();
                // Centring the 200×100 form on the owner at (100,100), sized 400×300, gives 100 +
                // (400−200)/2 = 200 and 100 + (300−100)/2 = 200.
                form.AlignFormCenter(owner);
                Assert.Equal(new Point(200, 200), form.Location);
                form.Icon = SystemIcons.Question;
                // Setting an explicit icon makes HasDefaultIcon false.
                Assert.False(form.HasDefaultIcon());

                form.WindowState = FormWindowState.Minimized;
                // A minimized form is restored to Normal and made visible.
                form.RestoreAndShow();
                Assert.True(form.Visible);
                Assert.Equal(FormWindowState.Normal, form.WindowState);

                // A placement never filled in falls back to the given location when it is on a
                // screen, else to the screen centre.
                Assert.False(form.SetPlacement(new WindowPlacement(), fallbackLocation: new Point(10, 20)));
                Assert.Equal(new Point(10, 20), form.Location);
                // A fallback at x=−50000 lies on no screen, so the form is set to open centred on
                // the screen instead.
                Assert.False(form.SetPlacement(new WindowPlacement(), fallbackLocation: new Point(-50000, 0)));
                Assert.Equal(FormStartPosition.CenterScreen, form.StartPosition);
                // Off Windows the placement call itself reports that nothing was done.
                var placement = new WindowPlacement { Length = 44, NormalPosition = new RECT { Right = 100, Bottom = 100 } };
                Assert.False(form.SetPlacementSizeOnly(placement));
            }
        }

        private class TestForm : FsFormBase
        {
            /// <summary>
            /// The constructor sets both behaviours before the form is ever shown.
            /// </summary>
            public TestForm(bool hide, bool escape)
            {
                HideInsteadOfClosing = hide;
                CloseWithEscapeKey = escape;
            }
        }

        [Fact]
        public void FormBaseHidesOnUserCloseAndClosesOnEscape()
        {
            using (var form = new TestForm(true, true))
            {
                // ShowDialog blocks, so the Escape press is set up before the call; a Cancel
                // result shows the Escape handling closed the dialog.
                Ui.WhenDialogShown(f => Ui.Call(f, "ProcessCmdKey", new Message(), Keys.Escape));
                Assert.Equal(DialogResult.Cancel, form.ShowDialog());
                Ui.ThrowIfFailed();

                // A user close of a hide-instead-of-closing form is cancelled and the form hidden,
                // while a close for ApplicationExitCall goes through.
                form.Show();
                var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Ui.Call(form, "OnFormClosing", closing);
                Assert.True(closing.Cancel);
                Assert.False(form.Visible);
                closing = new FormClosingEventArgs(CloseReason.ApplicationExitCall, false);
                Ui.Call(form, "OnFormClosing", closing);
                Assert.False(closing.Cancel);

                // ForceClose ends with the form disposed or at least hidden.
                form.ForceClose();
                Assert.True(form.IsDisposed || !form.Visible);
            }
        }

        /// <summary>
        /// A stub that serves as both the service provider and the editor service handed to the
        /// type editors, with its dialog and drop-down behaviour supplied per test.
        /// </summary>
        private class EditorService : IWindowsFormsEditorService, IServiceProvider
        {
            public Func<Form, DialogResult> OnShowDialog;
            public Action<Control> OnDropDown;
            /// <summary>
            /// Returns itself only when IWindowsFormsEditorService is asked for, and null for any
            /// other service.
            /// </summary>
            public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
            public void CloseDropDown() { }
            /// <summary>
            /// Drop-downs and dialogs are forwarded to the delegates; the one in use must be set,
            /// since invoking a null delegate throws NullReferenceException.
            /// </summary>
            public void DropDownControl(Control control) { OnDropDown(control); }
            public DialogResult ShowDialog(Form dialog) { return OnShowDialog(dialog); }
        }

        /// <summary>
        /// Only PropertyDescriptor carries data, the descriptor of Form.Text; the other members
        /// return null, do nothing or allow the change.
        /// </summary>
        private class Context : ITypeDescriptorContext
        {
            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return TypeDescriptor.GetProperties(typeof(Form))["Text"]; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        [Fact]
        public void MultiLineEditorReturnsTheValidatedText()
        {
            var service = new EditorService();
            // The dialog the editor creates is really shown, and the callback types into its
            // TextBox and clicks OK.
            service.OnShowDialog = shown =>
            {
                Ui.WhenDialogShown(dialog => {
                var box = Ui.Find<TextBox>(dialog);
                var ok = Ui.Find<Button>(dialog, b => b.Text == "OK");
                // "bad" makes validation return Retry, so the dialog does not end with OK; "  fine
                // " is then trimmed and accepted.
                box.Text = "bad";
                ok.PerformClick();
                Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                box.Text = "  fine  ";
                ok.PerformClick();
                Assert.Equal("fine", box.Text);
                });
                return shown.ShowDialog();
            };
            var editor = new ControlsTests.RecordingEditor();
            // The accepted, trimmed text is what EditValue returns.
            Assert.Equal("fine", editor.EditValue(new Context(), service, "start"));
            Ui.ThrowIfFailed();

            // When the dialog is cancelled, the original value comes back; with a null context,
            // the value is returned as given.
            service.OnShowDialog = dialog => DialogResult.Cancel;
            Assert.Equal("start", editor.EditValue(new Context(), service, "start"));
            Assert.Equal("v", editor.EditValue(null, service, "v"));

            // Another property grid's edit goes through that grid's own service.
            service.OnShowDialog = null;
            var other = new EditorService { OnShowDialog = dialog => DialogResult.Cancel };
            Assert.Equal("next", editor.EditValue(new Context(), other, "next"));
        }

        private class DaysEditor : FsMultipleSelectionEditor
        {
            /// <summary>
            /// The base is given "," as the separator for joining the checked items.
            /// </summary>
            public DaysEditor() : base(",") { }
            protected override void GetItems(ITypeDescriptorContext context, out string[] items, out string[] checkedItems)
            {
                items = new[] { "a", "b", "c" };
                // Among the pre-checked items, "x" is not one of the offered items.
                checkedItems = new[] { "c", "x" };
            }
        }

        [Fact]
        public void MultipleSelectionEditorJoinsCheckedItemsInItemOrder()
        {
            // The drop-down handler also checks the first item, "a".
            var service = new EditorService { OnDropDown = control => ((CheckedListBox)control).SetItemChecked(0, true) };
            // The checked items are joined in item order, "a" before "c", and "x", which is not an
            // item, is left out.
            Assert.Equal("a,c", new DaysEditor().EditValue(new Context(), service, null));
            // With a null context, EditValue gives null here rather than "x".
            Assert.Null(new DaysEditor().EditValue(null, service, "x"));
        }

        [Fact]
        public void ToolStripSpringShareAndTextBoxHosts()
        {
            using (var form = new Form { Width = 500 })
            {
                var strip = new ToolStrip { Dock = DockStyle.Top, Width = 400 };
                // The fixed button keeps its 100-pixel width, sharing the strip with the filter
                // box and the text box.
                var fixedButton = new ToolStripButton("x") { AutoSize = false, Width = 100 };
                var filter = new FsToolStripFilterTextBox();
                var text = new FsToolStripTextBox();
                strip.Items.AddRange(new ToolStripItem[] { fixedButton, filter, text });
                form.Controls.Add(strip);
                form.Show();
                var size = filter.GetPreferredSize(Size.Empty);
                // The room for the two text boxes is the display width, less the overflow button
                // when visible, the fixed button and the horizontal margins of all three items.
                var room = strip.DisplayRectangle.Width - (strip.OverflowButton.Visible ? strip.OverflowButton.Width + strip.OverflowButton.Margin.Horizontal : 0)
                    - fixedButton.Width - fixedButton.Margin.Horizontal - filter.Margin.Horizontal - text.Margin.Horizontal;
                // The filter box takes half of that room, but no less than 100 pixels.
                Assert.Equal(Math.Max(100, room / 2), size.Width);
                text.Spring = false;
                Assert.NotNull(text.FsTextBox);
                // Once text is entered, the hosted filter box shows the chosen FilterBackColor.
                filter.FilterBackColor = Color.Pink;
                filter.FsFilterTextBox.Text = "q";
                Assert.Equal(Color.Pink, filter.FsFilterTextBox.BackColor);
            }
        }

        [Fact]
        public void ListViewHelpersAndComparer()
        {
            using (var form = new Form())
            using (var list = new ListView { View = View.Details, Dock = DockStyle.Fill })
            {
                list.Columns.Add("name", 80);
                list.Columns.Add("value", 80);
                form.Controls.Add(list);
                form.Show();
                // With no selection SelectedItem gives null, and ScrollToTop is called on the
                // still empty list.
                Assert.Null(list.SelectedItem());
                list.ScrollToTop();
                list.Items.Add(new ListViewItem(new[] { "b", "2" }));
                // The second row has an empty name and the value 10.
                list.Items.Add(new ListViewItem(new[] { "", "10" }));
                list.Items.Add(new ListViewItem(new[] { "a", "1" }));
                list.Items[2].Selected = true;
                Assert.Same(list.Items[2], list.SelectedItem());
                list.ScrollToBottom();

                var comparer = new ListViewItemComparer(0, SortOrder.Ascending);
                // Ascending on column 0, "a" comes before "b" and the empty name before "b".
                Assert.True(comparer.Compare(list.Items[2], list.Items[0]) < 0, "c1");
                Assert.True(comparer.Compare(list.Items[1], list.Items[0]) < 0, "c2");
                // Inverting the order flips both results.
                comparer.InvertSortOrder();
                Assert.True(comparer.Compare(list.Items[2], list.Items[0]) > 0, "c3");
                Assert.True(comparer.Compare(list.Items[1], list.Items[0]) > 0, "c4");
                // A column index beyond the sub-items makes the items compare equal.
                comparer.SortColumnIndex = 5;
                Assert.Equal(0, comparer.Compare(list.Items[2], list.Items[0]));

                // Cells whose tags hold the same IComparer are compared by it.
                comparer = new ListViewItemComparer(1, SortOrder.Ascending);
                IComparer numeric = new NumericTextComparer();
                foreach (ListViewItem item in list.Items)
                    item.SubItems[1].Tag = numeric;
                // Comparing "2" with "10" as integers puts 2 first, whereas ordinal text order
                // would put "10" first.
                Assert.True(comparer.Compare(list.Items[0], list.Items[1]) < 0, "c5");
                // A null item compares as equal.
                Assert.Equal(0, comparer.Compare(list.Items[0], null));
            }

            using (var virtualList = new ListView { VirtualMode = true })
            {
                virtualList.RetrieveVirtualItem += (s, e) => e.Item = new ListViewItem(e.ItemIndex.ToString());
                // A size is applied as given, while a negative size becomes 0.
                virtualList.SetVirtualListSizeSafe(20);
                Assert.Equal(20, virtualList.VirtualListSize);
                virtualList.SetVirtualListSizeSafe(-1);
                Assert.Equal(0, virtualList.VirtualListSize);
            }
        }

        [Fact]
        public void SaveImageDialogExtensionAndSave()
        {
            using (var dialog = new SaveImageDialog())
            using (var bitmap = new Bitmap(3, 3))
            {
                // The default extension is png; jpg is accepted, while gif is refused and jpg is
                // kept.
                Assert.Equal("png", dialog.Extension);
                dialog.Extension = "jpg";
                Assert.Equal("jpg", dialog.Extension);
                dialog.Extension = "gif";
                Assert.Equal("jpg", dialog.Extension);

                dialog.Extension = "bmp";
                dialog.FileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
                // Saving as bmp replaces the file name's .png ending with .bmp, and the file is
                // written in BMP format.
                dialog.SaveImage(bitmap);
                Assert.EndsWith(".bmp", dialog.FileName);
                using (var saved = Image.FromFile(dialog.FileName))
                    Assert.Equal(ImageFormat.Bmp, saved.RawFormat);
                File.Delete(dialog.FileName);
            }
        }

        [Fact]
        public void SmallExtensions()
        {
            // A null screen gives an empty device name, and the primary screen's name holds no NUL
            // characters.
            Assert.Equal(string.Empty, ScreenExtensions.GetProperDeviceName(null));
            Assert.False(Screen.PrimaryScreen.GetProperDeviceName().Contains('\0'));
            // A shutdown close counts as forced; a user close does not.
            Assert.True(CloseReason.WindowsShutDown.IsForced());
            Assert.False(CloseReason.UserClosing.IsForced());

            using (var tree = new TreeView())
            {
                var node = tree.Nodes.Add("n");
                // Without an image list, a node reports Size.Empty.
                Assert.Equal(Size.Empty, node.GetImageSize());
                tree.ImageList = new ImageList { ImageSize = new Size(20, 20) };
                tree.ImageList.Images.Add("k", new Bitmap(4, 4));
                node.ImageKey = "k";
                // The size comes from the ImageList's 20×20, not from the 4×4 bitmap, whether the
                // node refers to the image by key or by index.
                Assert.Equal(new Size(20, 20), node.GetImageSize());
                node.ImageIndex = 0;
                Assert.Equal(new Size(20, 20), node.GetImageSize());
                // A null node throws ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => ((TreeNode)null).GetImageSize());
            }
        }

        /// <summary>
        /// A panel that reports its parent's client size, or null when it has no parent, through
        /// IResizableDraggable.
        /// </summary>
        private class Box : Panel, IResizableDraggable
        {
            public Size? GetParentSize() { return Parent != null ? Parent.ClientSize : (Size?)null; }
        }

        [Fact]
        public void ResizableDraggableThroughTheInterface()
        {
            using (var parent = new Panel { Size = new Size(100, 100) })
            {
                var box = new Box { Bounds = new Rectangle(10, 10, 30, 30) };
                parent.Controls.Add(box);
                ((IResizableDraggable)box).SetResizableDraggable();

                // The 30×30 box at (10,10) has its bottom row at y=29, so the cursor over it
                // becomes SizeNS.
                Ui.Call(box, "OnMouseMove", Ui.Mouse(15, 29, MouseButtons.None));
                Assert.Equal(Cursors.SizeNS, box.Cursor);
                Ui.Call(box, "OnMouseDown", Ui.Mouse(15, 29));
                // Dragging to y=200 would pass the parent, so the box's bottom stops at the
                // parent's height of 100.
                Ui.Call(box, "OnMouseMove", Ui.Mouse(15, 200));
                Ui.Call(box, "OnMouseMove", Ui.Mouse(15, 200));
                Assert.Equal(100, box.Bottom);
                // After the pointer leaves and the button is released, the cursor returns to
                // Default.
                Ui.Call(box, "OnMouseLeave", EventArgs.Empty);
                Ui.Call(box, "OnMouseUp", Ui.Mouse(0, 0));
                Assert.Equal(Cursors.Default, box.Cursor);
            }
        }
    }

    /// <summary>
    /// Compares two strings as integers, so "2" sorts before "10"; non-numeric text makes int.Parse
    /// throw FormatException.
    /// </summary>
    internal class NumericTextComparer : IComparer
    {
        public int Compare(object x, object y) { return int.Parse((string)x).CompareTo(int.Parse((string)y)); }
    }
}
