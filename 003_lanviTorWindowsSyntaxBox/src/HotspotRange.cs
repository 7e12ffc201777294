/*
 * A text range that also carries a string and an optional, lazily created list of related passive
 * ranges.
 */
using System.Collections.Generic;
using Alsing.SourceCode;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows.SyntaxBox
{
    public class HotspotRange : TextRange
    {
        /// <summary>
        /// Stays null until the first AddPassiveRange call.
        /// </summary>
        [CanBeNull] public List<TextRange> PassiveRanges;
        public string Text;

        public HotspotRange(string text, int firstColumn, int firstRow, int lastColumn, int lastRow) : base(firstColumn,
            firstRow, lastColumn, lastRow)
        {
            Text = text;
        }

        public void AddPassiveRange(TextRange range)
        {
            if (PassiveRanges == null)
                PassiveRanges = new List<TextRange>();
            PassiveRanges.Add(range);
        }
    }
}
