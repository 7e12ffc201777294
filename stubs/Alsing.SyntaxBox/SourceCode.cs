// Stand-in for Alsing SyntaxBox (the editor control library), written from its callers in this
// repository only: the document model of Alsing.SourceCode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Alsing.SourceCode
{
    /// <summary>A zero-based column (X) and row (Y).</summary>
    public class TextPoint
    {
        public TextPoint() { }

        public TextPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }

    public class TextRange
    {
        public TextRange() { }

        public TextRange(int firstColumn, int firstRow, int lastColumn, int lastRow)
        {
            FirstColumn = firstColumn;
            FirstRow = firstRow;
            LastColumn = lastColumn;
            LastRow = lastRow;
        }

        public int FirstColumn { get; set; }
        public int FirstRow { get; set; }
        public int LastColumn { get; set; }
        public int LastRow { get; set; }
    }

    public class TextStyle
    {
        public TextStyle()
        {
            ForeColor = Color.Black;
            BackColor = Color.Transparent;
        }

        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
    }

    public class Pattern
    {
        private readonly string stringPattern;

        /// <summary>
        /// The isComplex, isSeparator and isKeyword arguments are dropped in this stub. The real
        /// Pattern keeps them as its IsComplex, IsSeparator and IsKeyword flags.
        /// </summary>
        public Pattern(string pattern, bool isComplex, bool isSeparator, bool isKeyword)
        {
            stringPattern = pattern;
        }

        public string StringPattern { get { return stringPattern; } }
        public PatternList Parent { get; set; }
    }

    public class PatternList : IEnumerable<Pattern>
    {
        private readonly List<Pattern> patterns = new List<Pattern>();

        public string Name { get; set; }
        public TextStyle Style { get; set; }
        public bool CaseSensitive { get; set; }

        public void Add(Pattern pattern)
        {
            pattern.Parent = this;
            patterns.Add(pattern);
        }

        public IEnumerator<Pattern> GetEnumerator() { return patterns.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SpanDefinition
    {
        public SpanDefinition()
        {
            Name = "Text";
            Style = new TextStyle();
        }

        public string Name { get; set; }
        public TextStyle Style { get; set; }
    }

    public class Span
    {
        public SpanDefinition spanDefinition = new SpanDefinition();
    }

    /// <summary>A language: its main span. The stand-in reads no syntax files, so a definition
    /// holds a plain main span.</summary>
    public class SyntaxDefinition
    {
        public SyntaxDefinition()
        {
            MainSpan = new Span();
        }

        public Span MainSpan { get; private set; }
    }

    public class Word
    {
        public TextStyle Style { get; set; }
        public Pattern Pattern { get; set; }
        public Span Span { get; set; }
        public string Text { get; set; }
        public string InfoTip { get; set; }
        public bool HasError { get; set; }
        public string ErrorInfoTip { get; set; }
        public Row Row { get; internal set; }
        /// <summary>Zero-based column where the word starts.</summary>
        public int Column { get; internal set; }
    }

    public struct ScanResultWord
    {
        public bool HasContent;
        public PatternList ParentList;
        public Pattern Pattern;
        public int Position;
        public string Token;
        public string InfoTip;
    }

    public class RowEventArgs : EventArgs
    {
        public RowEventArgs(Row row) { Row = row; }
        public Row Row { get; private set; }
    }

    public enum IndentStyle
    {
        None,
        LastRow,
        Scope,
        SmartIndent,
        CStyle
    }

    /// <summary>One line of a document and the words its last parse found.</summary>
    public class Row : IEnumerable<Word>
    {
        private readonly List<Word> words = new List<Word>();
        private bool breakpoint;
        private string text = string.Empty;

        internal Row(SyntaxDocument document, string text)
        {
            Document = document;
            this.text = text;
        }

        public SyntaxDocument Document { get; private set; }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? string.Empty;
                words.Clear();
            }
        }

        public int Index { get { return Document.IndexOf(this); } }

        /// <summary>A row that starts a closing scope is moved one level left by smart indenting.</summary>
        public bool ShouldOutdent
        {
            get
            {
                var trimmed = text.TrimStart();
                return trimmed.StartsWith("}") && trimmed.Length != text.Length;
            }
        }

        public bool Breakpoint
        {
            get { return breakpoint; }
            set
            {
                if (breakpoint == value)
                    return;
                breakpoint = value;
                Document.OnBreakpointChanged(this);
            }
        }

        public void Add(Word word)
        {
            word.Row = this;
            word.Column = words.Sum(w => (w.Text ?? string.Empty).Length);
            words.Add(word);
        }

        internal void ClearWords() { words.Clear(); }
        internal int WordCount { get { return words.Count; } }

        public void EnsureVisible() { Document.OnEnsureVisible(Index); }

        public IEnumerator<Word> GetEnumerator() { return words.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>What the document asks of its parser.</summary>
    public interface IParser
    {
        SyntaxDocument Document { set; }
        void Init(SyntaxDefinition syntaxDefinition);
        void ParseRow(int index);
    }

    public static class ParseTools
    {
        /// <summary>Adds text to the row as one word in the given style.</summary>
        public static void AddString(string text, Row row, TextStyle style, Span span)
        {
            if (string.IsNullOrEmpty(text))
                return;
            row.Add(new Word { Text = text, Style = style, Span = span });
        }
    }

    /// <summary>The text as rows, with undo in captured groups, hotspots, breakpoints and the
    /// Modified flag.</summary>
    public class SyntaxDocument : IEnumerable<Row>, IDisposable
    {
        private readonly List<Row> rows = new List<Row>();
        /// <summary>
        /// This stub keeps whole copies of the document text as undo and redo steps. The real
        /// document records each insert and delete as undo blocks instead.
        /// </summary>
        private readonly Stack<string> undoStack = new Stack<string>();
        private readonly Stack<string> redoStack = new Stack<string>();
        private int captureDepth;
        private string captureStart;
        private bool modified;
        private IParser parser;

        public SyntaxDocument()
        {
            rows.Add(new Row(this, string.Empty));
        }

        public event EventHandler ModifiedChanged;
        public event EventHandler<RowEventArgs> BreakPointAdded;
        public event EventHandler<RowEventArgs> BreakPointRemoved;
        /// <summary>Raised after every change of the text.</summary>
        public event EventHandler Change;
        internal event Action<int> EnsureVisibleRequested;

        public TextRange[] ActiveHotspots { get; set; }
        public TextRange[] PassiveHotspots { get; set; }
        public SyntaxDefinition SyntaxDefinition { get; private set; }

        public IParser Parser
        {
            get { return parser; }
            set
            {
                parser = value;
                if (parser != null)
                {
                    parser.Document = this;
                    parser.Init(SyntaxDefinition);
                }
            }
        }

        public int Count { get { return rows.Count; } }
        public Row this[int index] { get { return rows[index]; } }
        internal int IndexOf(Row row) { return rows.IndexOf(row); }

        public string Text
        {
            get { return string.Join(Environment.NewLine, rows.Select(r => r.Text)); }
            set
            {
                Record();
                SetRows(value);
                Changed(0, rows.Count - 1);
            }
        }

        public bool Modified
        {
            get { return modified; }
            set
            {
                if (modified == value)
                    return;
                modified = value;
                ModifiedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanUndo { get { return undoStack.Count > 0; } }
        public bool CanRedo { get { return redoStack.Count > 0; } }

        /// <summary>Changes until the matching EndUndoCapture undo as one step; captures nest.</summary>
        public void StartUndoCapture()
        {
            if (captureDepth++ == 0)
                captureStart = Text;
        }

        public void EndUndoCapture()
        {
            if (captureDepth == 0 || --captureDepth > 0)
                return;
            if (captureStart != Text)
            {
                undoStack.Push(captureStart);
                redoStack.Clear();
            }
            captureStart = null;
        }

        internal void ClearUndo()
        {
            undoStack.Clear();
            redoStack.Clear();
        }

        /// <summary>Puts back the text before the last step and returns the point where the text
        /// put back ends, or null when there is no step.</summary>
        public TextPoint Undo()
        {
            return CanUndo ? Restore(undoStack, redoStack) : null;
        }

        public TextPoint Redo()
        {
            return CanRedo ? Restore(redoStack, undoStack) : null;
        }

        /// <summary>Replaces the text with the one on top of from, keeps the current one on to, and
        /// returns the end of the part that differs from the text before.</summary>
        private TextPoint Restore(Stack<string> from, Stack<string> to)
        {
            var before = Text;
            var text = from.Pop();
            to.Push(before);
            SetRows(text);
            Changed(0, rows.Count - 1);
            var start = 0;
            while (start < text.Length && start < before.Length && text[start] == before[start])
                start++;
            var end = text.Length;
            var shift = before.Length - text.Length;
            while (end > start && end + shift > start && text[end - 1] == before[end - 1 + shift])
                end--;
            var head = SplitLines(text.Substring(0, end));
            return new TextPoint(head[head.Length - 1].Length, head.Length - 1);
        }

        /// <summary>Inserts text (which may hold line breaks) at column x of row y and returns the
        /// point right after it.</summary>
        public TextPoint InsertText(string text, int x, int y)
        {
            y = Math.Max(0, Math.Min(y, rows.Count - 1));
            var row = rows[y];
            x = Math.Max(0, Math.Min(x, row.Text.Length));
            if (string.IsNullOrEmpty(text))
                return new TextPoint(x, y);

            Record();
            var lines = SplitLines(text);
            var tail = row.Text.Substring(x);
            row.Text = row.Text.Substring(0, x) + lines[0];
            for (var i = 1; i < lines.Length; i++)
                rows.Insert(y + i, new Row(this, lines[i]));
            var last = rows[y + lines.Length - 1];
            var end = new TextPoint(last.Text.Length, y + lines.Length - 1);
            last.Text += tail;
            Changed(y, y + lines.Length - 1);
            return end;
        }

        /// <summary>Puts the two points in document order, each within the text.</summary>
        private void Order(ref TextPoint start, ref TextPoint end)
        {
            if (Compare(start, end) > 0)
            {
                var swap = start;
                start = end;
                end = swap;
            }
            start = Clamp(start);
            end = Clamp(end);
        }

        /// <summary>Removes the text between two points.</summary>
        public void DeleteRange(TextPoint start, TextPoint end)
        {
            Order(ref start, ref end);
            if (Compare(start, end) == 0)
                return;

            Record();
            var first = rows[start.Y];
            first.Text = first.Text.Substring(0, start.X) + rows[end.Y].Text.Substring(end.X);
            rows.RemoveRange(start.Y + 1, end.Y - start.Y);
            Changed(start.Y, start.Y);
        }

        public string GetRange(TextPoint start, TextPoint end)
        {
            Order(ref start, ref end);
            if (start.Y == end.Y)
                return rows[start.Y].Text.Substring(start.X, end.X - start.X);
            var text = new StringBuilder(rows[start.Y].Text.Substring(start.X));
            for (var y = start.Y + 1; y < end.Y; y++)
                text.Append(Environment.NewLine).Append(rows[y].Text);
            return text.Append(Environment.NewLine).Append(rows[end.Y].Text.Substring(0, end.X)).ToString();
        }

        internal TextPoint Clamp(TextPoint point)
        {
            var y = Math.Max(0, Math.Min(point.Y, rows.Count - 1));
            return new TextPoint(Math.Max(0, Math.Min(point.X, rows[y].Text.Length)), y);
        }

        internal static int Compare(TextPoint a, TextPoint b)
        {
            return a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
        }

        public void ForceParseAll()
        {
            if (parser == null)
                return;
            for (var i = 0; i < rows.Count; i++)
                parser.ParseRow(i);
        }

        /// <summary>The stand-in has no syntax-file language: a resource that exists installs a
        /// plain definition; a missing one returns false.</summary>
        public bool SetSyntaxFromEmbeddedResource(Assembly assembly, string resourceName)
        {
            if (assembly == null || resourceName == null || !assembly.GetManifestResourceNames().Contains(resourceName))
                return false;
            SyntaxDefinition = new SyntaxDefinition();
            if (parser != null)
                parser.Init(SyntaxDefinition);
            ForceParseAll();
            return true;
        }

        internal void OnBreakpointChanged(Row row)
        {
            var handler = row.Breakpoint ? BreakPointAdded : BreakPointRemoved;
            handler?.Invoke(this, new RowEventArgs(row));
        }

        internal void OnEnsureVisible(int index)
        {
            EnsureVisibleRequested?.Invoke(index);
        }

        public IEnumerator<Row> GetEnumerator() { return rows.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose()
        {
            parser = null;
        }

        private static string[] SplitLines(string text)
        {
            return text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        }

        private void SetRows(string text)
        {
            rows.Clear();
            foreach (var line in SplitLines(text ?? string.Empty))
                rows.Add(new Row(this, line));
        }

        /// <summary>Outside a capture every change is its own undo step.</summary>
        private void Record()
        {
            if (captureDepth > 0)
                return;
            undoStack.Push(Text);
            redoStack.Clear();
        }

        private void Changed(int firstRow, int lastRow)
        {
            if (parser != null)
            {
                for (var i = firstRow; i <= lastRow && i < rows.Count; i++)
                    parser.ParseRow(i);
            }
            Modified = true;
            Change?.Invoke(this, EventArgs.Empty);
        }
    }
}
