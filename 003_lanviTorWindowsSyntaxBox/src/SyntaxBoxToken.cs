/*
 * Describes one completable or highlightable word for the syntax box: its text, help, auto-list
 * image, style and where in the document it may appear. Text comparisons all use
 * StringComparisonType, so CaseSensitive governs containment, equality and prefix checks alike.
 * The match pattern is built lazily from Text and cached. Position checks defer to a
 * caller-supplied delegate when one is set and fall back to the optional minimum and maximum
 * bounds otherwise.
 */
using System;
using Alsing.SourceCode;
using System.Drawing;
using lanviTor.Infrastructure;
using System.Windows.Forms;
using Alsing.Windows.Forms.SyntaxBox;

namespace lanviTor.Windows.SyntaxBox
{
    public class SyntaxBoxToken
    {
        public string Text { get; set; }
        public string Definition { get; set; }
        public string Help { get; set; }
        public string Type { get; set; }
        public int GlobalPriority { get; set; }
        public string LocalPriorityScope { get; set; }
        public int LocalPriority { get; set; }
        public string AssemblyLocation { get; set; }
        public System.Drawing.Image AutoListImage { get; set; }
        public Alsing.SourceCode.TextStyle Style { get; set; }
        
        public bool CaseSensitive { get; set; }
        public bool CanExistAsFirstPart { get; set; }
        public bool UseInAutoList { get; set; }
        public bool UseInParsing { get; set; }
        public bool NonSelectable { get; set; }
        public TextPoint MinimumValidPosition { get; set; }
        public TextPoint MaximumValidPosition { get; set; }
        public bool CanExistInText { get; set; }
        public string[] EnabledBlockNames { get; set; }
        public Func<SyntaxBoxToken, IFSSyntaxBoxParser, TextPoint, bool> IsValidInPositionDelegate { get; set; }

        /// <summary>
        /// New tokens take part in both auto-listing and parsing and may open an expression unless
        /// these flags are later cleared.
        /// </summary>
        public SyntaxBoxToken()
        {
            CanExistAsFirstPart = true;
            UseInAutoList = true;
            UseInParsing = true;
        }

        public Alsing.SourceCode.Pattern Pattern
        {
            get {
                // The cached pattern is rebuilt whenever Text no longer matches the string it was
                // built from, so assigning Text never leaves a stale pattern.
                if (pattern == null || pattern.StringPattern != Text)
                    pattern = new Alsing.SourceCode.Pattern(Text, false, false, true);
                return pattern; }
        }
        private Alsing.SourceCode.Pattern pattern = null;

        public string ToolTip
        {
            // Help is appended after a blank line only when it has visible characters; otherwise
            // the null part adds nothing, so Definition "int Count" with Help " " gives just "int
            // Count".
            get { return Definition + (string.IsNullOrWhiteSpace(Help) ? null : Environment.NewLine + Environment.NewLine + Help); }
        }
        
        public bool TextContains(string value)
        {
            return Text.IndexOf(value, 0, StringComparisonType) > -1;
        }
        public bool TextEqualsTo(string value)
        {
            return Text.Equals(value, StringComparisonType);
        }
        public bool TextStartsWith(string value)
        {
            return Text.StartsWith(value, StringComparisonType);
        }
        public StringComparison StringComparisonType
        {
            get { return CaseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase; }
        }
        public bool IsValidInPosition(IFSSyntaxBoxParser fsSyntaxBoxParser, TextPoint textPoint)
        {
            // A delegate, when set, replaces the bound checks entirely, so MinimumValidPosition
            // and MaximumValidPosition are then ignored.
            if (IsValidInPositionDelegate != null)
                return IsValidInPositionDelegate(this, fsSyntaxBoxParser, textPoint);
            // A null position is always valid, and a null bound leaves that side open.
            return textPoint == null ? true : (MinimumValidPosition == null || textPoint.GreaterThan(MinimumValidPosition)) && (MaximumValidPosition == null || textPoint.LessThan(MaximumValidPosition));
        }
        public bool IsValidInPosition(IFSSyntaxBoxParser fsSyntaxBoxParser, int x, int y)
        {
            return IsValidInPosition(fsSyntaxBoxParser, new Alsing.SourceCode.TextPoint(x, y));
        }

        public override string ToString()
        {
            return Text + " (" + Definition + ")";
        }
    }
}
