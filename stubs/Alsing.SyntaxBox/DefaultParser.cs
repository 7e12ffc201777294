// Stand-in for Alsing SyntaxBox (the editor control library), written from its callers in this
// repository only: the default line parser.
using System;
using System.Linq;

namespace Alsing.SourceCode.SyntaxDocumentParsers
{
    /// <summary>Parses one row at a time into words: the keywords of the definition's main span
    /// in their styles, everything else in the span's style.</summary>
    public class DefaultParser : IParser
    {
        public SyntaxDocument Document { get; set; }

        protected SyntaxDefinition SyntaxDefinition { get; set; }

        protected string Separators { get; set; }

        public DefaultParser()
        {
            Separators = ".,:;{}()[]+-*/\\ \t=&%$#@!|^'\"<>";
        }

        public void Init(SyntaxDefinition syntaxDefinition)
        {
            SyntaxDefinition = syntaxDefinition;
        }

        public void ParseRow(int index)
        {
            if (Document == null || index < 0 || index >= Document.Count)
                return;
            Document[index].ClearWords();
            InternalParseLine(index, true);
        }

        protected virtual bool InternalParseLine(int index, bool parseKeywords)
        {
            if (SyntaxDefinition == null)
                return true;
            var row = Document[index];
            ParseText(row, SyntaxDefinition.MainSpan, row.Text, 0);
            return true;
        }

        protected virtual void ParseText(Row row, Span currentSpan, string text, int textPositionInRow)
        {
            var position = 0;
            var firstLoop = true;
            while (position < text.Length)
            {
                var word = GetNextWord(text, currentSpan, position, ref firstLoop);
                if (!word.HasContent)
                {
                    ParseTools.AddString(text.Substring(position), row, currentSpan.spanDefinition.Style, currentSpan);
                    return;
                }
                ParseTools.AddString(text.Substring(position, word.Position - position), row, currentSpan.spanDefinition.Style, currentSpan);
                row.Add(new Word { Style = word.ParentList.Style, Pattern = word.Pattern, Span = currentSpan, Text = word.Token, InfoTip = word.InfoTip });
                position = word.Position + word.Token.Length;
            }
        }

        /// <summary>The first keyword of the span at or after position that stands between
        /// separators; no content when there is none.</summary>
        protected ScanResultWord GetNextWord(string text, Span span, int position, ref bool firstLoop)
        {
            firstLoop = false;
            var best = new ScanResultWord();
            if (span == null)
                return best;
            foreach (var list in span.spanDefinition.KeywordLists)
            {
                var comparison = list.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                foreach (var pattern in list)
                {
                    var keyword = pattern.StringPattern;
                    if (string.IsNullOrEmpty(keyword))
                        continue;
                    for (var i = text.IndexOf(keyword, position, comparison); i >= 0; i = text.IndexOf(keyword, i + 1, comparison))
                    {
                        if (best.HasContent && i >= best.Position)
                            break;
                        var end = i + keyword.Length;
                        if ((i == 0 || Separators.Contains(text[i - 1])) && (end == text.Length || Separators.Contains(text[end])))
                        {
                            best = new ScanResultWord { HasContent = true, ParentList = list, Pattern = pattern, Position = i, Token = text.Substring(i, keyword.Length) };
                            break;
                        }
                    }
                }
            }
            return best;
        }
    }
}
