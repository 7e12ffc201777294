// Stand-in for Alsing SyntaxBox (the editor control library), written from its callers in this
// repository only: the default line parser.

namespace Alsing.SourceCode.SyntaxDocumentParsers
{
    /// <summary>Parses one row at a time into words through the overridable InternalParseLine
    /// and ParseText.</summary>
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

        /// <summary>Splits a row's text into words; the stand-in's own rows need no words, so
        /// only a subclass that overrides it adds any.</summary>
        protected virtual void ParseText(Row row, Span currentSpan, string text, int textPositionInRow)
        {
        }

        /// <summary>The next keyword of the span at or after position. The stand-in's spans hold
        /// no keywords, so there is none.</summary>
        protected ScanResultWord GetNextWord(string text, Span span, int position, ref bool firstLoop)
        {
            firstLoop = false;
            return new ScanResultWord();
        }
    }
}
