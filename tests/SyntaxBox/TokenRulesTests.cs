/*
 * Checks the token rules that need no editor. These cover how AutoListItemList orders, caps and
 * merges matches, how a token's position limits, tool tip and text matching behave, and how
 * TokenPoint and TextPoint convert and compare. Token builds tokens whose definition defaults to
 * their text. Items turns a list into strings of the form text(tool tip), so orderings can be
 * compared as arrays.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using Alsing.SourceCode;
using lanviTor.Infrastructure;
using lanviTor.Windows.SyntaxBox;
using Xunit;

namespace Tests.SyntaxBox
{
    public class TokenRulesTests
    {
        private static readonly TextStyle Style = new TextStyle { ForeColor = Color.Blue };
        private static readonly string NL = Environment.NewLine;

        private static SyntaxBoxToken Token(string text, string definition = null)
        {
            return new SyntaxBoxToken { Text = text, Definition = definition ?? text, Style = Style };
        }

        /// <summary>Each item as its text with the tool tip in brackets.</summary>
        private static string[] Items(AutoListItemList list)
        {
            return ((IEnumerable)list).Cast<object>().Select(item => item.ToString()).ToArray();
        }

        [Fact]
        public void AutoListPutsTheExactMatchFirstThenPrefixesThenTheRestUpToFifty()
        {
            // This gives 63 tokens: Stark, Mode, Star and x0 to x59.
            var tokens = new[] { Token("Stark"), Token("Mode"), Token("Star") }
                .Concat(Enumerable.Range(0, 60).Select(n => Token("x" + n))).ToList();
            // Star equals 'star' ignoring case and comes first, and Stark starts with it and comes
            // next. The rest follow in their given order, and the list stops at 50.
            var list = new AutoListItemList("star", tokens);
            Assert.Equal(50, list.Count);
            Assert.Equal(new[] { "Star(Star)", "Stark(Stark)", "Mode(Mode)", "x0(x0)" }, Items(list).Take(4));
            Assert.Equal(50, new AutoListItemList("", tokens).Count);
            // An empty prefix also fills 50 items, but a null prefix gives none.
            Assert.Equal(0, new AutoListItemList(null, tokens).Count);
        }

        [Fact]
        public void CaseVariantsAreChosenByPriorityOrShownAsAmbiguous()
        {
            var high = Token("Go", "high");
            high.GlobalPriority = 1;
            // go and Go are case variants of one name. The higher GlobalPriority picks Go, and the
            // other definition is listed under See also.
            Assert.Equal(new[] { "Go(high" + NL + NL + "See also:" + NL + "low)" }, Items(new AutoListItemList("go", new[] { Token("go", "low"), high })));

            // Equal priorities in two scopes stay ambiguous; a shared definition names the assembly.
            var first = Token("Run", "run");
            first.LocalPriorityScope = "A";
            first.AssemblyLocation = "a.dll";
            var second = Token("RUN", "run");
            second.LocalPriorityScope = "B";
            second.AssemblyLocation = "b.dll";
            var older = Token("run", "old");
            older.LocalPriorityScope = "A";
            older.LocalPriority = -1;
            var tokens = new[] { first, second, older };
            // The tokens pass through UpdateTokens on an editorless parser before the list is
            // built.
            new FsSyntaxBoxParserWithTokens(null).UpdateTokens(tokens.Select(t => new TreeNode<SyntaxBoxToken>(t)).ToArray(), false);
            // Run and RUN share the definition run and have equal priority in scopes A and B, so
            // they are shown as ambiguous with their assembly locations. older has LocalPriority
            // -1 in scope A and drops to See also.
            Assert.Equal(new[] { "Run(Ambiguous name:" + NL + "run ( in a.dll )" + NL + "run ( in b.dll )" + NL + NL + "See also:" + NL + "old)" },
                Items(new AutoListItemList("r", tokens)));
        }

        [Fact]
        public void TokenPositionLimitsAreExclusiveAndToolTipAddsHelp()
        {
            var token = Token("Motor", "a motor");
            // With no position given, the token is valid.
            Assert.True(token.IsValidInPosition(null, null));
            token.MinimumValidPosition = new TextPoint(4, 1);
            token.MaximumValidPosition = new TextPoint(0, 3);
            // Both limits are exclusive and rows compare first. (4,1) equals the minimum and
            // fails, (5,1) and any column on row 2 pass, and (0,3) equals the maximum and fails.
            Assert.False(token.IsValidInPosition(null, 4, 1));
            Assert.True(token.IsValidInPosition(null, 5, 1));
            Assert.True(token.IsValidInPosition(null, 0, 2));
            Assert.False(token.IsValidInPosition(null, 0, 3));
            // The delegate overrides the limits, so (4,1) now passes.
            token.IsValidInPositionDelegate = (t, parser, point) => point.X == 4;
            Assert.True(token.IsValidInPosition(null, 4, 1));

            Assert.Equal("a motor", token.ToolTip);
            token.Help = "Runs the motor.";
            // Help is added after the definition, separated by a blank line.
            Assert.Equal("a motor" + NL + NL + "Runs the motor.", token.ToolTip);
            // Text matching ignores case until CaseSensitive is set.
            Assert.True(token.TextEqualsTo("MOTOR"));
            token.CaseSensitive = true;
            Assert.False(token.TextStartsWith("mo"));
        }

        [Fact]
        public void TextAndTokenPointsConvertAndCompareRowFirst()
        {
            // TokenPoint takes a one-based row and then a column. Row 3, column 5 becomes X 4, Y
            // 2, and converting back gives the same point.
            var textPoint = new TokenPoint(3, 5).ToTextPoint();
            Assert.Equal(new[] { 4, 2 }, new[] { textPoint.X, textPoint.Y });
            Assert.Equal(new TokenPoint(3, 5), textPoint.ToTokenPoint());
            // Row 0 is expected to give the origin (0,0).
            textPoint = new TokenPoint(0, 5).ToTextPoint();
            Assert.Equal(new[] { 0, 0 }, new[] { textPoint.X, textPoint.Y });

            // Points compare by row first, so (0,2) is after (9,1) despite its smaller X. Any
            // point is greater than null.
            Assert.True(new TextPoint(0, 2).GreaterThan(new TextPoint(9, 1)));
            Assert.True(new TextPoint(3, 1).LessThan(new TextPoint(4, 1)));
            Assert.True(new TextPoint(3, 1).EqualsToPoint(new TextPoint(3, 1)));
            Assert.True(new TextPoint(0, 0).GreaterThan(null));
        }
    }
}
