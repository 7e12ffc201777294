/*
 * Drives a shown syntax editor through its protected key handlers to check text insertion,
 * template hotspots, token highlighting, the completion list, the context menu and error marks.
 * ShowEditor builds the editor and attaches a parser that treats letters and digits as token
 * characters and parses only in the block named Text. It then shows the form, loads the test
 * syntax resource and gives the parser a Motor root with Start and Stop children plus a Mode root.
 * Key and Type raise key events on the active view through Ui.Call, so the tests feed keys without
 * real input. Each fact creates and disposes its own form.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alsing.SourceCode;
using lanviTor.Infrastructure;
using lanviTor.Windows.SyntaxBox;
using Xunit;

namespace Tests.SyntaxBox
{
    public class SyntaxBoxTests
    {
        /// <summary>
        /// Every token shares this style, so the facts pick out token words by comparing a word's
        /// Style with it.
        /// </summary>
        private static readonly TextStyle TokenStyle = new TextStyle { ForeColor = Color.Blue };

        private static SyntaxBoxToken Token(string text)
        {
            // CanExistInText lets the token be recognised in the text as well as offered in the
            // list.
            return new SyntaxBoxToken { Text = text, Definition = text + " definition", Style = TokenStyle, CanExistInText = true };
        }

        /// <summary>A shown editor with Motor → Start/Stop tokens, parsed in the plain span.</summary>
        private static FsSyntaxBoxControlWithTokens ShowEditor(Form form)
        {
            // The steps run in this order: the parser is attached, the form is shown, and only
            // then are the syntax resource and the tokens set.
            var editor = new FsSyntaxBoxControlWithTokens { Dock = DockStyle.Fill };
            var parser = new FsSyntaxBoxParserWithTokens(editor) { ResourceAssembly = typeof(SyntaxBoxTests).Assembly, IsValidTokenChar = char.IsLetterOrDigit, EnabledBlockNames = new[] { "Text" } };
            editor.Parser = parser;
            form.Controls.Add(editor);
            form.Show();
            parser.SyntaxResourceName = "Tests.Test.syn";
            var motor = new TreeNode<SyntaxBoxToken>(Token("Motor"));
            motor.AddChild(Token("Start"));
            motor.AddChild(Token("Stop"));
            parser.UpdateTokens(new[] { motor, new TreeNode<SyntaxBoxToken>(Token("Mode")) });
            return editor;
        }

        private static void Key(FsSyntaxBoxControl editor, Keys key)
        {
            // OnKeyDown is protected, so it is raised by reflection on editor._ActiveView.
            Ui.Call(editor._ActiveView, "OnKeyDown", new KeyEventArgs(key));
        }

        private static void Type(FsSyntaxBoxControl editor, string text)
        {
            // Only KeyPress is raised, one per character, with no KeyDown before it.
            foreach (var c in text)
                Ui.Call(editor._ActiveView, "OnKeyPress", new KeyPressEventArgs(c));
        }

        [Fact]
        public void TextAndInsertTextAtCaret()
        {
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                // Without a replacement dictionary, the percent sign stays literal text.
                editor.Text = "a%b";
                Assert.Equal("a%b", editor.Text);
                // The caret holder marks where the caret ends and is removed from the text. \r\n
                // comes out as Environment.NewLine, so the caret lands at column 1 of row 1, just
                // after 'y'.
                editor.InsertTextAtCaret("x\r\ny" + FsSyntaxBoxControl.CARET_POSITION_HOLDER + "z", true);
                Assert.Equal("a%bx" + System.Environment.NewLine + "yz", editor.Text);
                Assert.Equal(new[] { 1, 1 }, new[] { editor.Caret.Position.X, editor.Caret.Position.Y });
                editor.Clear();
                Assert.Equal(string.Empty, editor.Text);
            }
        }

        [Fact]
        public void TemplateHotspotsAreVisitedWithTabAndFollowTyping()
        {
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                editor.Clear();
                // Each %name% is replaced from the dictionary: a by x and b by yy. The first a and
                // b become the two active hotspots, and the repeated a becomes a passive range
                // tied to the first.
                editor.InsertTextAtCaret("set %a% to %b% and %a%" + FsSyntaxBoxControl.CARET_POSITION_HOLDER, true, new Dictionary<string, string> { { "a", "x" }, { "b", "yy" } });
                Assert.Equal("set x to yy and x", editor.Text);
                Assert.Equal(2, editor.Document.ActiveHotspots.Length);
                var passive = editor.Document.PassiveHotspots.Single();
                // In 'set x to yy and x' the second x sits at column 16, and LastColumn is 17, one
                // past it.
                Assert.Equal(new[] { 16, 17 }, new[] { passive.FirstColumn, passive.LastColumn });
                Assert.Same(passive, ((HotspotRange)editor.Document.ActiveHotspots[0]).PassiveRanges.Single());
                // The caret starts at column 5, just after the first hotspot's x at column 4.
                Assert.Equal(5, editor.Caret.Position.X);
                Assert.True(editor.HotspotCaptureWillCaptureKey(Keys.Tab));

                // The selected hotspot text is replaced by typing, and the ranges follow.
                Type(editor, "qr");
                Assert.Equal("set qr to yy and x", editor.Text);
                // 'qr' is one character longer than 'x', so the yy hotspot moves from column 9 to
                // column 10.
                var second = editor.Document.ActiveHotspots[1];
                Assert.Equal(10, second.FirstColumn);
                // Tab goes to the end of yy (10 + 2 = 12), and Shift+Tab goes back to the end of
                // qr (4 + 2 = 6).
                Key(editor, Keys.Tab);
                Assert.Equal(12, editor.Caret.Position.X);
                Key(editor, Keys.Shift | Keys.Tab);
                Assert.Equal(6, editor.Caret.Position.X);
                Key(editor, Keys.Tab);
                // Enter on the last hotspot leaves hotspot mode, after which Tab is no longer
                // captured.
                Key(editor, Keys.Enter);
                Assert.Null(editor.Document.ActiveHotspots);
                Assert.Equal(17, editor.Caret.Position.X);
                Assert.False(editor.HotspotCaptureWillCaptureKey(Keys.Tab));

                // Typing outside every hotspot ends hotspot mode.
                editor.InsertTextAtCaret(" %a%", true, new Dictionary<string, string> { { "a", "x" } });
                Assert.NotNull(editor.Document.ActiveHotspots);
                // Home moves the caret to the start of the row, left of the new hotspot.
                Key(editor, Keys.Home);
                Type(editor, "z");
                Assert.Null(editor.Document.ActiveHotspots);
            }
        }

        /// <summary>A key as the keyboard sends it: down, then its character.</summary>
        private static void Press(FsSyntaxBoxControl editor, Keys key, char c)
        {
            Key(editor, key);
            Type(editor, c.ToString());
        }

        [Fact]
        public void CharactersThatAreNoTokenCharactersOpenNoList()
        {
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                editor.Text = "begin";
                Key(editor, Keys.End);
                // Each Enter is pressed together with its '\r' character, and each adds exactly
                // one line break, as the three line breaks in the final text show.
                Press(editor, Keys.Enter, '\r');
                Press(editor, Keys.Enter, '\r');
                Assert.False(editor.AutoListVisible);
                // '(' is not a letter or digit, so it opens no list.
                Type(editor, "(");
                Assert.False(editor.AutoListVisible);
                Press(editor, Keys.Enter, '\r');
                var nl = System.Environment.NewLine;
                Assert.Equal("begin" + nl + nl + "(" + nl, editor.Text);
            }
        }

        [Fact]
        public void CtrlSpaceAfterAPrefixKeepsTheListOpen()
        {
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                editor.Text = "Mo";
                Key(editor, Keys.End);
                // Mono sends Ctrl+Space's character as '\0'.
                Press(editor, Keys.Control | Keys.Space, '\0');
                // With 'Mo' before the caret, the opened list selects the matching root Motor.
                Assert.True(editor.AutoListVisible);
                Assert.Equal("Motor", editor.AutoListSelectedText);
            }
        }

        [Fact]
        public void TypingAfterTheLastHotspotAppends()
        {
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                editor.Clear();
                editor.InsertTextAtCaret("go %a% end", true, new Dictionary<string, string> { { "a", "x" } });
                // After Tab leaves the only hotspot, '!' is expected at the end of the text.
                Key(editor, Keys.Tab);
                Type(editor, "!");
                Assert.Equal("go x end!", editor.Text);
            }
        }

        [Fact]
        public void ContextMenuFollowsUndoSelectionAndReadOnly()
        {
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                var menu = editor.ContextMenuStrip;
                // OnOpening is raised before each read, so each Enabled value reflects the
                // editor's state at that moment.
                System.Func<string, bool> enabled = text =>
                {
                    Ui.Call(menu, "OnOpening", new System.ComponentModel.CancelEventArgs());
                    return menu.Items.Cast<ToolStripItem>().Single(item => item.Text == text).Enabled;
                };
                // A fresh editor has nothing to undo and no selection to copy.
                Assert.False(enabled("Undo"));
                Assert.False(enabled("Copy"));
                Type(editor, "ab");
                Assert.True(enabled("Undo"));
                // Cut needs a selection. Select All gives one, which enables both Cut and Delete.
                Assert.False(enabled("Cut"));
                menu.Items.Cast<ToolStripItem>().Single(item => item.Text == "Select All").PerformClick();
                Assert.True(enabled("Cut"));
                Assert.True(enabled("Delete"));
                // Read-only disables Cut and Undo but keeps Copy. Clearing it brings Delete back,
                // and Delete on the full selection empties the text.
                editor.ReadOnly = true;
                Assert.False(enabled("Cut"));
                Assert.False(enabled("Undo"));
                Assert.True(enabled("Copy"));
                editor.ReadOnly = false;
                Assert.True(enabled("Delete"));
                menu.Items.Cast<ToolStripItem>().Single(item => item.Text == "Delete").PerformClick();
                Assert.Equal("", editor.Text);
            }
        }

        [Fact]
        public void TokensParseOnlyInEnabledSpansAndRootsAreFoundByText()
        {
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                var parser = (FsSyntaxBoxParserWithTokens)editor.Parser;
                // Root lookup ignores case, and children such as Start are not found as roots.
                var motor = parser.FindTokens("motor").Single();
                Assert.Equal("Motor", motor.Item.Text);
                Assert.Empty(parser.FindTokens("Start"));

                // A root found inside a longer word is checked at its column in the row.
                parser.FindTokens("Mode").Single().Item.MinimumValidPosition = new TextPoint(2, 0);
                editor.Text = "ab xMode";
                Assert.Contains(editor.Document[0], word => word.Text == "Mode" && word.Style == TokenStyle);

                // With no enabled blocks on the parser, nothing is styled. The token's own
                // EnabledBlockNames then lets only Motor through.
                parser.EnabledBlockNames = null;
                editor.Text = "Motor Mode";
                Assert.DoesNotContain(editor.Document[0], word => word.Style == TokenStyle);
                motor.Item.EnabledBlockNames = new[] { "Text" };
                editor.Text = "Motor Mode";
                Assert.Equal(new[] { "Motor" }, editor.Document[0].Where(word => word.Style == TokenStyle).Select(word => word.Text));

                // With highlighting off, ShouldParseTokenInSpan is false even for a null span.
                parser.EnableSyntaxHighlighting = false;
                Assert.False(parser.ShouldParseTokenInSpan(null, motor.Item));
            }
        }

        [Fact]
        public void TokensAreStyledAndListedInTheAutoList()
        {
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                // Start is styled as a child after the member access dot.
                editor.Text = "Motor.Start x";
                var words = editor.Document[0].Where(w => w.Style == TokenStyle).Select(w => w.Text).ToArray();
                Assert.Equal(new[] { "Motor", "Start" }, words);

                editor.Text = "";
                // Ctrl+Space opens the list on empty text. Typing Mo keeps the text and selects
                // Motor, and Enter replaces the prefix with it.
                Key(editor, Keys.Control | Keys.Space);
                Assert.True(editor.AutoListVisible);
                Type(editor, "Mo");
                Assert.Equal("Mo", editor.Text);
                Assert.Equal("Motor", editor.AutoListSelectedText);
                Key(editor, Keys.Enter);
                Assert.Equal("Motor", editor.Text);

                // The dot opens the children of Motor. After St, Down moves the selection from
                // Start to Stop.
                Type(editor, ".");
                Assert.True(editor.AutoListVisible);
                Type(editor, "St");
                Key(editor, Keys.Down);
                Key(editor, Keys.Enter);
                Assert.Equal("Motor.Stop", editor.Text);
                Assert.False(editor.AutoListVisible);

                // The last choice after the same expression is preselected next time.
                editor.InsertTextAtCaret(" Motor");
                Type(editor, ".");
                Assert.Equal("Stop", editor.AutoListSelectedText);

                // A root that cannot start an expression is left out, and the roots after it stay.
                ((FsSyntaxBoxParserWithTokens)editor.Parser).FindTokens("Motor").Single().Item.CanExistAsFirstPart = false;
                editor.Text = "";
                Key(editor, Keys.Control | Keys.Space);
                Type(editor, "Mo");
                // With Motor skipped, Mode is the remaining root that matches Mo.
                Assert.Equal("Mode", editor.AutoListSelectedText);
            }
        }

        [Fact]
        public void ErrorInfoMarksWords()
        {
            using (var form = new Form())
            {
                var editor = ShowEditor(form);
                var parser = editor.Parser;
                // UpdateErrorInfo is called by reflection. TokenPoints are one-based, row first,
                // so (1,1) to (1,5) covers columns 0 to 4 of row 0, which is the word Motor.
                Ui.Call(parser, "UpdateErrorInfo", new object[] { new[] { System.Tuple.Create(new TokenLocation(new TokenPoint(1, 1), new TokenPoint(1, 5)), (System.Func<string>)(() => "bad motor")) } });
                editor.Text = "Motor x";
                var motor = editor.Document[0].First(w => w.Text == "Motor");
                Assert.True(motor.HasError);
                Assert.Equal("bad motor", motor.ErrorInfoTip);
                // The word x after the range carries no error.
                Assert.False(editor.Document[0].Last().HasError);
            }
        }

        [Fact]
        public void SplitTextRules()
        {
            // A parser with no editor is enough for SplitText.
            var parser = new FsSyntaxBoxParserWithTokens(null) { IsValidTokenChar = char.IsLetterOrDigit, MemberAccessCharacter = '.' };
            // Without the flag the dot separator is dropped; with true it is kept as its own part.
            Assert.Equal(new[] { "a", "b" }, parser.SplitText("a.b"));
            Assert.Equal(new[] { "a", ".", "b" }, parser.SplitText("a.b", true));
            // Two dots in a row leave only the part after them, and a space keeps only the word
            // after it.
            Assert.Equal(new[] { "b" }, parser.SplitText("a..b"));
            Assert.Equal(new[] { "y" }, parser.SplitText("x y"));
        }
    }
}
