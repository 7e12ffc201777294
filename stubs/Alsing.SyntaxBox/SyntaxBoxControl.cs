// Stand-in for Alsing SyntaxBox (the editor control library), written from its callers in this
// repository only: the editor control, its caret, selection, keyboard actions and auto-list.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Alsing.SourceCode;

namespace Alsing.Windows.Forms.CoreLib
{
    /// <summary>
    /// This stub always has exactly one view. The real control can split into several views, and
    /// _ActiveView is the one in use.
    /// </summary>
    public class SplitViewParentControl : UserControl
    {
        /// <summary>The view that shows the document and takes the keyboard.</summary>
        public Control _ActiveView;
    }
}

namespace Alsing.Windows.Forms
{
    /// <summary>The auto-list popup: a list that never takes the focus from the editor.</summary>
    internal class AutoListPopup : ListBox
    {
        public AutoListPopup()
        {
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            IntegralHeight = false;
            Visible = false;
        }

        public readonly List<string> InsertTexts = new List<string>();
    }
}

namespace Alsing.Drawing
{
    /// <summary>Column and pixel arithmetic of a monospaced, tab-expanding view.</summary>
    internal static class TextMetrics
    {
        public static int VisualColumn(string text, int column, int tabSize)
        {
            var visual = 0;
            for (var i = 0; i < column && i < text.Length; i++)
                visual = text[i] == '\t' ? (visual / tabSize + 1) * tabSize : visual + 1;
            return visual + Math.Max(0, column - text.Length);
        }

        public static int ColumnFromVisual(string text, int visual, int tabSize)
        {
            for (var i = 0; i < text.Length; i++)
            {
                var next = VisualColumn(text, i + 1, tabSize);
                if (next > visual)
                    return visual - VisualColumn(text, i, tabSize) > (next - VisualColumn(text, i, tabSize)) / 2 ? i + 1 : i;
            }
            return text.Length;
        }
    }
}

namespace Alsing.Windows.Forms.SyntaxBox
{
    using Alsing.Drawing;

    public class AutoListTextSelectedEventArgs : EventArgs
    {
    }

    public class KeyboardAction2
    {
        public KeyboardAction2(Keys key, bool shift, bool control, bool alt, bool allowReadOnly, Func<bool> action)
        {
            Key = key;
            Shift = shift;
            Control = control;
            Alt = alt;
            AllowReadOnly = allowReadOnly;
            Action = action;
        }

        public Keys Key { get; private set; }
        public bool Shift { get; private set; }
        public bool Control { get; private set; }
        public bool Alt { get; private set; }
        public bool AllowReadOnly { get; private set; }
        /// <summary>Returns true when it has handled the key.</summary>
        public Func<bool> Action { get; private set; }
    }

    public class Caret
    {
        private readonly SyntaxBoxControl owner;

        internal Caret(SyntaxBoxControl owner)
        {
            this.owner = owner;
            Position = new TextPoint();
        }

        public TextPoint Position { get; private set; }

        public Row CurrentRow { get { return owner.Document[Math.Min(Position.Y, owner.Document.Count - 1)]; } }

        /// <summary>The caret keeps the given point as its Position and moves it from then on, so
        /// a caller holding the point sees later caret moves.</summary>
        public void SetPos(TextPoint point)
        {
            Position = point;
            MoveTo(point);
        }

        /// <summary>Moves the current Position instance to the point.</summary>
        internal void MoveTo(TextPoint point)
        {
            var clamped = owner.Document.Clamp(point);
            Position.X = clamped.X;
            Position.Y = clamped.Y;
            owner.ActiveView.Invalidate();
        }

        /// <summary>A move without Shift collapses the selection to the caret.</summary>
        public void CaretMoved(bool shift)
        {
            if (!shift)
            {
                owner.ActiveView.SelectionAnchor = new TextPoint(Position.X, Position.Y);
                owner.Selection.ClearSelection();
            }
            owner.ActiveView.ScrollToCaret();
            owner.ActiveView.Invalidate();
        }
    }

    public class Selection
    {
        private readonly SyntaxBoxControl owner;
        private TextRange bounds = new TextRange();

        internal Selection(SyntaxBoxControl owner)
        {
            this.owner = owner;
        }

        public bool IsValid { get { return bounds.FirstRow != bounds.LastRow || bounds.FirstColumn != bounds.LastColumn; } }
        public int LastColumn { get { return bounds.LastColumn; } }
        public int LastRow { get { return bounds.LastRow; } }
        internal TextPoint Start { get { return new TextPoint(bounds.FirstColumn, bounds.FirstRow); } }
        internal TextPoint End { get { return new TextPoint(bounds.LastColumn, bounds.LastRow); } }

        public void ClearSelection()
        {
            bounds = new TextRange(owner.Caret.Position.X, owner.Caret.Position.Y, owner.Caret.Position.X, owner.Caret.Position.Y);
            owner.ActiveView.Invalidate();
        }

        /// <summary>Selects the range as given.</summary>
        public void UpdateBounds(TextRange range)
        {
            bounds = new TextRange(range.FirstColumn, range.FirstRow, range.LastColumn, range.LastRow);
            owner.ActiveView.Invalidate();
        }

        internal void Set(TextPoint anchor, TextPoint caret)
        {
            var ordered = SyntaxDocument.Compare(anchor, caret) <= 0;
            var first = ordered ? anchor : caret;
            var last = ordered ? caret : anchor;
            UpdateBounds(new TextRange(first.X, first.Y, last.X, last.Y));
        }
    }

    /// <summary>The view: paints rows, words, selection, hotspots, caret and the breakpoint
    /// gutter, and turns keys and mouse into edits.</summary>
    public class EditViewControl : Control
    {
        private const int GUTTER_WIDTH = 18;
        private readonly SyntaxBoxControl owner;
        private readonly VScrollBar scrollBar = new VScrollBar { Dock = DockStyle.Right };
        private TextPoint anchor;
        private bool mouseSelecting;
        private int firstVisibleRow;

        internal EditViewControl(SyntaxBoxControl owner)
        {
            this.owner = owner;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            Cursor = Cursors.IBeam;
            Controls.Add(scrollBar);
            scrollBar.Scroll += (s, e) => { firstVisibleRow = scrollBar.Value; Invalidate(); };
        }

        private Font measuredFont;
        private Size charSize;

        /// <summary>Measured once per font, as painting asks for it for every word.</summary>
        private Size CharSize
        {
            get
            {
                if (measuredFont != owner.Font)
                {
                    var size = TextRenderer.MeasureText("MMMMMMMMMM", owner.Font, Size.Empty, TextFormatFlags.NoPadding);
                    charSize = new Size(Math.Max(1, size.Width / 10), Math.Max(1, size.Height));
                    measuredFont = owner.Font;
                }
                return charSize;
            }
        }

        private int VisibleRows { get { return Math.Max(1, ClientSize.Height / CharSize.Height); } }

        public void InsertEnter()
        {
            var row = owner.Caret.CurrentRow;
            // For any style other than None, this stub copies the current row's leading spaces and
            // tabs. Scope, SmartIndent and CStyle therefore act like LastRow here, while the real
            // control indents by scope for them.
            var indent = owner.Indent == IndentStyle.None ? string.Empty : new string(row.Text.TakeWhile(c => c == ' ' || c == '\t').ToArray());
            owner.ReplaceSelection(Environment.NewLine + indent);
        }

        public void OutdentEndRow()
        {
            var row = owner.Caret.CurrentRow;
            var remove = row.Text.StartsWith("\t") ? 1 : row.Text.TakeWhile(c => c == ' ').Take(owner.TabSize).Count();
            if (remove == 0)
                return;
            owner.Document.DeleteRange(new TextPoint(0, row.Index), new TextPoint(remove, row.Index));
            owner.Caret.MoveTo(new TextPoint(Math.Max(0, owner.Caret.Position.X - remove), row.Index));
        }

        internal void ScrollToCaret()
        {
            EnsureRowVisible(owner.Caret.Position.Y);
        }

        internal void EnsureRowVisible(int row)
        {
            if (row < firstVisibleRow)
                firstVisibleRow = row;
            else if (row >= firstVisibleRow + VisibleRows)
                firstVisibleRow = row - VisibleRows + 1;
            UpdateScrollBar();
            Invalidate();
        }

        internal void ScrollToTop(int row)
        {
            firstVisibleRow = Math.Max(0, Math.Min(row, owner.Document.Count - 1));
            UpdateScrollBar();
            Invalidate();
        }

        internal void UpdateScrollBar()
        {
            firstVisibleRow = Math.Max(0, Math.Min(firstVisibleRow, owner.Document.Count - 1));
            scrollBar.Maximum = Math.Max(0, owner.Document.Count - 1 + VisibleRows - 1);
            scrollBar.LargeChange = VisibleRows;
            scrollBar.Value = Math.Min(firstVisibleRow, scrollBar.Maximum);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Tab:
                case Keys.Enter:
                case Keys.Escape:
                case Keys.Home:
                case Keys.End:
                case Keys.PageUp:
                case Keys.PageDown:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e) { owner.ProcessKeyDown(e); }
        protected override void OnKeyPress(KeyPressEventArgs e) { owner.ProcessKeyPress(e); }
        protected override void OnKeyUp(KeyEventArgs e) { owner.ProcessKeyUp(e); }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            owner.RaiseLostFocus(e);
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            var point = PointFromLocation(e.Location);
            if (e.X < GUTTER_WIDTH)
            {
                if (owner.AllowBreakPoints && e.Button == MouseButtons.Left && e.Y / CharSize.Height + firstVisibleRow < owner.Document.Count)
                    owner.Document[point.Y].Breakpoint = !owner.Document[point.Y].Breakpoint;
                Invalidate();
                return;
            }
            if (e.Button != MouseButtons.Left)
                return;
            owner.HideAutoListPopup();
            owner.MoveCaret(point, (ModifierKeys & Keys.Shift) != 0);
            mouseSelecting = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mouseSelecting && e.Button == MouseButtons.Left)
                owner.MoveCaret(PointFromLocation(e.Location), true);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mouseSelecting = false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if ((ModifierKeys & Keys.Control) != 0 && owner.AllowZoomWithMouseWheel)
            {
                owner.FontSize = Math.Max(4f, owner.FontSize + (e.Delta > 0 ? 1 : -1));
                return;
            }
            ScrollToTop(firstVisibleRow - e.Delta / 40);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBar();
        }

        /// <summary>Keeps the anchor of a Shift or mouse selection.</summary>
        internal TextPoint SelectionAnchor
        {
            get { return anchor; }
            set { anchor = value; }
        }

        internal TextPoint PointFromLocation(Point location)
        {
            var size = CharSize;
            var y = Math.Max(0, Math.Min(owner.Document.Count - 1, location.Y / size.Height + firstVisibleRow));
            var visual = Math.Max(0, (location.X - GUTTER_WIDTH - 2 + size.Width / 2) / size.Width);
            return new TextPoint(TextMetrics.ColumnFromVisual(owner.Document[y].Text, visual, owner.TabSize), y);
        }

        internal Point LocationFromPoint(TextPoint point)
        {
            var size = CharSize;
            var row = owner.Document[Math.Min(point.Y, owner.Document.Count - 1)];
            return new Point(GUTTER_WIDTH + 2 + TextMetrics.VisualColumn(row.Text, point.X, owner.TabSize) * size.Width, (point.Y - firstVisibleRow) * size.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            var size = CharSize;
            var document = owner.Document;
            var selection = owner.Selection;
            g.FillRectangle(SystemBrushes.Control, 0, 0, GUTTER_WIDTH, Height);
            for (var y = firstVisibleRow; y < document.Count && (y - firstVisibleRow) * size.Height < Height; y++)
            {
                var row = document[y];
                var top = (y - firstVisibleRow) * size.Height;
                if (row.Breakpoint)
                {
                    g.FillRectangle(Brushes.MistyRose, GUTTER_WIDTH, top, Width, size.Height);
                    g.FillEllipse(Brushes.Firebrick, 3, top + (size.Height - 12) / 2, 12, 12);
                }
                if (selection.IsValid && y >= selection.Start.Y && y <= selection.End.Y)
                {
                    var from = y == selection.Start.Y ? LocationFromPoint(selection.Start).X : GUTTER_WIDTH + 2;
                    var to = y == selection.End.Y ? LocationFromPoint(selection.End).X : LocationFromPoint(new TextPoint(row.Text.Length, y)).X + size.Width;
                    g.FillRectangle(SystemBrushes.Highlight, from, top, Math.Max(0, to - from), size.Height);
                }
                PaintRow(g, row, top);
            }
            PaintHotspots(g, document.ActiveHotspots, Pens.DarkBlue);
            PaintHotspots(g, document.PassiveHotspots, Pens.LightSteelBlue);
            if (Focused)
            {
                var caret = LocationFromPoint(owner.Caret.Position);
                g.DrawLine(Pens.Black, caret.X, caret.Y, caret.X, caret.Y + size.Height - 1);
            }
        }

        private void PaintRow(Graphics g, Row row, int top)
        {
            var pieces = row.Any() ? row.Select(w => Tuple.Create(w.Column, w.Text ?? string.Empty, w.Style, w.HasError)).ToList()
                                   : new[] { Tuple.Create(0, row.Text, (TextStyle)null, false) }.ToList();
            foreach (var piece in pieces)
            {
                var x = LocationFromPoint(new TextPoint(piece.Item1, row.Index)).X;
                var color = piece.Item3 != null ? piece.Item3.ForeColor : ForeColor;
                var text = piece.Item2.Replace("\t", new string(' ', owner.TabSize));
                if (piece.Item3 != null && piece.Item3.BackColor.A > 0)
                    using (var brush = new SolidBrush(piece.Item3.BackColor))
                        g.FillRectangle(brush, x, top, text.Length * CharSize.Width, CharSize.Height);
                TextRenderer.DrawText(g, text, owner.Font, new Point(x, top), color, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix);
                if (piece.Item4)
                    g.DrawLine(Pens.Red, x, top + CharSize.Height - 2, x + text.Length * CharSize.Width, top + CharSize.Height - 2);
            }
        }

        private void PaintHotspots(Graphics g, TextRange[] ranges, Pen pen)
        {
            if (ranges == null)
                return;
            foreach (var range in ranges)
            {
                var from = LocationFromPoint(new TextPoint(range.FirstColumn, range.FirstRow));
                var to = LocationFromPoint(new TextPoint(range.LastColumn, range.LastRow));
                g.DrawRectangle(pen, from.X, from.Y, Math.Max(2, to.X - from.X), CharSize.Height - 1);
            }
        }
    }

    /// <summary>The editor control: a document shown and edited in its active view.</summary>
    public class SyntaxBoxControl : CoreLib.SplitViewParentControl
    {
        private readonly AutoListPopup autoList = new AutoListPopup();
        private readonly ImageList autoListIcons = new ImageList();
        private float fontSize = 10f;
        private bool autoListVisible;

        public SyntaxBoxControl()
        {
            Document = new SyntaxDocument();
            Caret = new Caret(this);
            var view = new EditViewControl(this) { Dock = DockStyle.Fill };
            _ActiveView = view;
            Selection = new Selection(this);
            KeyboardActions = new List<KeyboardAction2>();
            AutoListCompleteKeys = new List<Keys> { Keys.Enter, Keys.Tab };
            TabSize = 4;
            Indent = IndentStyle.LastRow;
            Font = new Font(FontFamily.GenericMonospace, fontSize);
            Controls.Add(autoList);
            Controls.Add(view);
            autoList.DoubleClick += (s, e) => AutoListInsertSelectedText();
            Document.Change += (s, e) => DocumentChanged();
            Document.EnsureVisibleRequested += row => ActiveView.EnsureRowVisible(row);
        }

        internal EditViewControl ActiveView { get { return (EditViewControl)_ActiveView; } }

        public SyntaxDocument Document { get; private set; }
        public Caret Caret { get; private set; }
        public Selection Selection { get; private set; }
        public List<KeyboardAction2> KeyboardActions { get; private set; }
        public List<Keys> AutoListCompleteKeys { get; private set; }
        /// <summary>
        /// An image list assigned here is dropped in this stub, so the getter always returns the
        /// control's own empty list. The real control uses the list that is assigned.
        /// </summary>
        public ImageList AutoListIcons { get { return autoListIcons; } set { } }
        public IndentStyle Indent { get; set; }
        public int TabSize { get; set; }
        public bool AllowBreakPoints { get; set; }
        public bool ReadOnly { get; set; }
        /// <summary>
        /// DisableAutoList, InfoBrowserVisible, InfoTipVisible and CustomToolTipPosition are only
        /// stored in this stub. It has no info tip or info browser, and the auto-list still opens
        /// when AutoListVisible is set.
        /// </summary>
        public bool DisableAutoList { get; set; }
        public bool InfoBrowserVisible { get; set; }
        public bool InfoTipVisible { get; set; }
        public Point? CustomToolTipPosition { get; set; }
        public bool AllowZoomWithMouseWheel { get; set; }
        /// <summary>
        /// Copy in this stub always puts plain text only, whatever this is set to. The real control
        /// can also put the selection as RTF.
        /// </summary>
        public virtual bool CopyAsRTF { get; set; }
        public TextPoint AutoListPosition { get; set; }

        public float FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                Font = new Font(Font.FontFamily, value);
            }
        }

        public string FontName
        {
            get { return Font.Name; }
            set { Font = new Font(value, fontSize); }
        }

        public override string Text
        {
            get { return Document.Text; }
            set { Document.Text = value; }
        }

        public bool AutoListVisible
        {
            get { return autoListVisible; }
            set
            {
                autoListVisible = value;
                if (value)
                    ShowAutoListPopup();
                else
                    autoList.Visible = false;
            }
        }

        public string AutoListSelectedText
        {
            get { return autoList.SelectedItem as string ?? string.Empty; }
            set
            {
                var index = autoList.Items.Cast<string>().ToList().FindIndex(t => value != null && t.StartsWith(value, StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                    autoList.SelectedIndex = index;
            }
        }

        public bool CanUndo { get { return Document.CanUndo; } }
        public bool CanRedo { get { return Document.CanRedo; } }
        public bool CanCopy { get { return Selection.IsValid; } }
        public bool CanPaste { get { try { return Clipboard.ContainsText(); } catch { return false; } } }

        public void AutoListBeginLoad() { autoList.BeginUpdate(); }
        public void AutoListEndLoad() { autoList.EndUpdate(); }

        public void AutoListClear()
        {
            autoList.Items.Clear();
            autoList.InsertTexts.Clear();
        }

        /// <summary>
        /// This stub keeps only the shown text and the text to insert. The tooltip, image index,
        /// colours and nonSelectable flag are ignored, so no icon from AutoListIcons is drawn,
        /// unlike the real auto-list.
        /// </summary>
        public void AutoListAdd(string text, string insertText, string toolTip, int imageIndex, Color foreColor, Color backColor, bool nonSelectable)
        {
            autoList.Items.Add(text);
            autoList.InsertTexts.Add(insertText);
        }

        /// <summary>Replaces the text from AutoListPosition to the caret with the chosen item.</summary>
        public void AutoListInsertSelectedText()
        {
            var index = autoList.SelectedIndex;
            AutoListVisible = false;
            if (index < 0)
                return;
            var row = Caret.Position.Y;
            var start = new TextPoint(Math.Min(AutoListPosition != null ? AutoListPosition.X : Caret.Position.X, Caret.Position.X), row);
            Document.StartUndoCapture();
            Document.DeleteRange(start, new TextPoint(Caret.Position.X, row));
            Caret.MoveTo(Document.InsertText(autoList.InsertTexts[index], start.X, row));
            Document.EndUndoCapture();
            Selection.ClearSelection();
            OnAutoListTextSelected(new AutoListTextSelectedEventArgs());
        }

        protected virtual void OnAutoListTextSelected(AutoListTextSelectedEventArgs e) { }

        public void Undo() { if (!ReadOnly) MoveCaretAfterStep(Document.Undo()); }
        public void Redo() { if (!ReadOnly) MoveCaretAfterStep(Document.Redo()); }

        /// <summary>Undo and redo leave the caret where the step changed the text, with no selection.</summary>
        private void MoveCaretAfterStep(TextPoint point)
        {
            if (point == null)
                return;
            Caret.MoveTo(point);
            Caret.CaretMoved(false);
        }

        public void Copy()
        {
            if (Selection.IsValid)
                Clipboard.SetText(Document.GetRange(Selection.Start, Selection.End));
        }

        public void Cut()
        {
            if (ReadOnly || !Selection.IsValid)
                return;
            Copy();
            ReplaceSelection(string.Empty);
        }

        public void Paste()
        {
            if (!ReadOnly && CanPaste)
                ReplaceSelection(Clipboard.GetText());
        }

        public void Delete()
        {
            if (!ReadOnly && Selection.IsValid)
                ReplaceSelection(string.Empty);
        }

        public void SelectAll()
        {
            var last = Document.Count - 1;
            ActiveView.SelectionAnchor = new TextPoint(0, 0);
            Caret.MoveTo(new TextPoint(Document[last].Text.Length, last));
            Selection.UpdateBounds(new TextRange(0, 0, Document[last].Text.Length, last));
        }

        public void GotoLine(int row)
        {
            Caret.MoveTo(new TextPoint(0, row));
            Caret.CaretMoved(false);
        }

        public void ScrollIntoView(int row) { ActiveView.ScrollToTop(row - 2); }

        public virtual void Open(string fileName)
        {
            Document.Text = File.ReadAllText(fileName);
            Document.ClearUndo();
            Document.Modified = false;
            Caret.MoveTo(new TextPoint());
            Selection.ClearSelection();
        }

        /// <summary>Writes exactly the document's text, UTF-8 without a byte order mark.</summary>
        public virtual void Save(string fileName)
        {
            File.WriteAllText(fileName, Document.Text, new UTF8Encoding(false));
        }

        internal void RaiseLostFocus(EventArgs e) { OnLostFocus(e); }

        internal void HideAutoListPopup() { AutoListVisible = false; }

        internal void MoveCaret(TextPoint point, bool extendSelection)
        {
            if (!extendSelection)
                ActiveView.SelectionAnchor = Document.Clamp(point);
            else if (ActiveView.SelectionAnchor == null)
                ActiveView.SelectionAnchor = new TextPoint(Caret.Position.X, Caret.Position.Y);
            Caret.MoveTo(point);
            Selection.Set(ActiveView.SelectionAnchor, Caret.Position);
            Caret.CaretMoved(extendSelection);
        }

        /// <summary>Replaces the selection (or inserts at the caret) as one undo step.</summary>
        internal void ReplaceSelection(string text)
        {
            if (ReadOnly)
                return;
            Document.StartUndoCapture();
            if (Selection.IsValid)
            {
                var start = Selection.Start;
                Document.DeleteRange(start, Selection.End);
                Caret.MoveTo(start);
            }
            Caret.MoveTo(Document.InsertText(text, Caret.Position.X, Caret.Position.Y));
            Document.EndUndoCapture();
            Caret.CaretMoved(false);
        }

        internal void ProcessKeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
            if (e.Handled)
                return;
            if (autoListVisible && HandleAutoListKey(e.KeyCode))
            {
                e.Handled = true;
                return;
            }
            foreach (var action in KeyboardActions.ToList())
            {
                if (action.Key == e.KeyCode && action.Shift == e.Shift && action.Control == e.Control && action.Alt == e.Alt && (!ReadOnly || action.AllowReadOnly) && action.Action())
                {
                    e.Handled = true;
                    return;
                }
            }
            e.Handled = HandleEditingKey(e);
        }

        internal void ProcessKeyPress(KeyPressEventArgs e)
        {
            OnKeyPress(e);
            if (e.Handled || ReadOnly || char.IsControl(e.KeyChar) || (ModifierKeys & (Keys.Control | Keys.Alt)) == Keys.Control)
                return;
            ReplaceSelection(e.KeyChar.ToString());
            e.Handled = true;
        }

        internal void ProcessKeyUp(KeyEventArgs e) { OnKeyUp(e); }

        /// <summary>The keys behind the control characters other than Backspace (Enter, Tab,
        /// Escape, Ctrl+letter, Ctrl+Space) were acted on when they went down, so their characters
        /// are handled here and go no further.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (char.IsControl(e.KeyChar) && e.KeyChar != '\b')
                e.Handled = true;
        }

        private bool HandleAutoListKey(Keys key)
        {
            switch (key)
            {
                case Keys.Up:
                    autoList.SelectedIndex = Math.Max(0, autoList.SelectedIndex - 1);
                    return true;
                case Keys.Down:
                    autoList.SelectedIndex = Math.Min(autoList.Items.Count - 1, autoList.SelectedIndex + 1);
                    return true;
                case Keys.Escape:
                    AutoListVisible = false;
                    return true;
            }
            if (!AutoListCompleteKeys.Contains(key))
                return false;
            AutoListInsertSelectedText();
            return true;
        }

        private bool HandleEditingKey(KeyEventArgs e)
        {
            var position = Caret.Position;
            var row = Caret.CurrentRow;
            switch (e.KeyCode)
            {
                case Keys.Left:
                    MoveCaret(position.X > 0 ? new TextPoint(position.X - 1, position.Y) : position.Y > 0 ? new TextPoint(Document[position.Y - 1].Text.Length, position.Y - 1) : position, e.Shift);
                    return true;
                case Keys.Right:
                    MoveCaret(position.X < row.Text.Length ? new TextPoint(position.X + 1, position.Y) : position.Y < Document.Count - 1 ? new TextPoint(0, position.Y + 1) : position, e.Shift);
                    return true;
                case Keys.Up:
                    MoveCaret(new TextPoint(position.X, position.Y - 1), e.Shift);
                    return true;
                case Keys.Down:
                    MoveCaret(new TextPoint(position.X, position.Y + 1), e.Shift);
                    return true;
                case Keys.PageUp:
                    MoveCaret(new TextPoint(position.X, position.Y - 20), e.Shift);
                    return true;
                case Keys.PageDown:
                    MoveCaret(new TextPoint(position.X, position.Y + 20), e.Shift);
                    return true;
                case Keys.Home:
                    MoveCaret(e.Control ? new TextPoint() : new TextPoint(0, position.Y), e.Shift);
                    return true;
                case Keys.End:
                    MoveCaret(e.Control ? new TextPoint(Document[Document.Count - 1].Text.Length, Document.Count - 1) : new TextPoint(row.Text.Length, position.Y), e.Shift);
                    return true;
                case Keys.Escape:
                    return false;
            }
            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.Z: Undo(); return true;
                    case Keys.Y: Redo(); return true;
                    case Keys.X: Cut(); return true;
                    case Keys.C: Copy(); return true;
                    case Keys.V: Paste(); return true;
                    case Keys.A: SelectAll(); return true;
                }
                return false;
            }
            if (ReadOnly)
                return false;
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    ActiveView.InsertEnter();
                    return true;
                case Keys.Tab:
                    ReplaceSelection("\t");
                    return true;
                case Keys.Back:
                    if (!Selection.IsValid)
                        Selection.Set(position.X > 0 ? new TextPoint(position.X - 1, position.Y) : position.Y > 0 ? new TextPoint(Document[position.Y - 1].Text.Length, position.Y - 1) : position, position);
                    ReplaceSelection(string.Empty);
                    return true;
                case Keys.Delete:
                    if (!Selection.IsValid)
                        Selection.Set(position, position.X < row.Text.Length ? new TextPoint(position.X + 1, position.Y) : position.Y < Document.Count - 1 ? new TextPoint(0, position.Y + 1) : position);
                    ReplaceSelection(string.Empty);
                    return true;
            }
            return false;
        }

        private void ShowAutoListPopup()
        {
            if (autoList.Items.Count == 0)
            {
                autoList.Visible = false;
                return;
            }
            if (autoList.SelectedIndex < 0)
                autoList.SelectedIndex = 0;
            var location = ActiveView.LocationFromPoint(new TextPoint(AutoListPosition != null ? AutoListPosition.X : Caret.Position.X, Caret.Position.Y));
            autoList.Bounds = new Rectangle(location.X, location.Y + Font.Height + 2, 220, Math.Min(8, autoList.Items.Count) * autoList.ItemHeight + 4);
            autoList.Visible = true;
            autoList.BringToFront();
        }

        private void DocumentChanged()
        {
            Caret.MoveTo(Caret.Position);
            ActiveView.UpdateScrollBar();
            ActiveView.Invalidate();
            OnTextChanged(EventArgs.Empty);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            ActiveView.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                autoListIcons.Dispose();
            base.Dispose(disposing);
        }
    }
}
