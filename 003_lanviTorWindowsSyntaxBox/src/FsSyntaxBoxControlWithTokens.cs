/*
 * A code editor control, built on FsSyntaxBoxControl, that requires its parser to be an
 * FsSyntaxBoxParserWithTokens and learns from auto-complete choices. When a word is picked from
 * the auto list, the text before it is split into tokens and the word is stored under that prefix.
 * When the member access character is typed later after a stored prefix, that word is preselected
 * in the list. Otherwise, the list selection follows the characters typed since the list opened.
 * Errors in either step are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Alsing.Drawing;
using Alsing.Windows.Forms;
using Alsing.Windows.Forms.SyntaxBox;
using lanviTor.Infrastructure;

namespace lanviTor.Windows.SyntaxBox
{
    public class FsSyntaxBoxControlWithTokens : FsSyntaxBoxControl
    {
        /// <summary>
        /// Maps a joined token prefix to the last word picked after it; a later pick with the same
        /// prefix replaces the earlier one.
        /// </summary>
        private readonly Dictionary<string, string> lastAutoSelectedDictionary;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new FsSyntaxBoxParserWithTokens Parser
        {
            // The cast throws if base.Parser holds any other parser type.
            get { return (FsSyntaxBoxParserWithTokens)base.Parser; }
            set
            {
                base.Parser = value;
                // Before the form has loaded, initialization is left to the base control.
                if (FormLoaded)
                {
                    InitializeParser();
                }
            }
        }

        [DefaultValue(true)]
        [Browsable(true)]
        public bool EnableTokens
        {
            // Reads false while no parser is set, and setting it then has no effect.
            get { return Parser != null && Parser.EnableTokens; }
            set { if (Parser != null) Parser.EnableTokens = value; }
        }

        public FsSyntaxBoxControlWithTokens()
        {
            lastAutoSelectedDictionary = new Dictionary<string, string>();
        }

        protected override void InitializeParser()
        {
            if (Parser == null) return;
            base.InitializeParser();
            // Set after base initialization so this value is the one that holds.
            Parser.MemberAccessCharacter = '.';
        }

        protected override void OnAutoListTextSelected(AutoListTextSelectedEventArgs e)
        {
            try
            {
                base.OnAutoListTextSelected(e);
                // Only the text left of the caret is used.
                var rowText = Caret.CurrentRow.Text.Substring(0, Caret.Position.X);
                var splitText = Parser.SplitText(rowText, true);
                // At least three tokens are needed: a prefix, a separator and the chosen word.
                if (splitText.Count > 2)
                {
                    var word = splitText.Last();
                    // All tokens but the last two form the key; e.g. tokens "a", ".", "b" store
                    // "b" under "a".
                    var text = string.Join(string.Empty, splitText.Take(splitText.Count - 2));
                    lastAutoSelectedDictionary[text] = word;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("lanviTor.Windows.SyntaxBox OnAutoListTextSelected", ex);
            }
        }

        protected override void ProcessAutoListAutoSelect(KeyPressEventArgs e)
        {
            try
            {
                if (AutoListVisible && AutoListAutoSelect && AutoListEnabled)
                {
                    var text = Caret.CurrentRow.Text.Substring(0, Caret.Position.X);
                    string key = text;
                    if (!e.Handled)
                        key += e.KeyChar;
                    // A remembered word wins over plain prefix matching, and the method returns
                    // before the length-based selection below.
                    if (e.KeyChar == Parser.MemberAccessCharacter && lastAutoSelectedDictionary.Count > 0)
                    {
                        var splitText = Parser.SplitText(text, true);
                        var textKey = string.Join(string.Empty, splitText);
                        if (lastAutoSelectedDictionary.ContainsKey(textKey))
                        {
                            AutoListSelectedText = lastAutoSelectedDictionary[textKey];
                            return;
                        }
                    }
                    // Counts the characters between the list's start column and the caret; e.g.
                    // list at 4 and caret at 6 gives 2, or 3 with the typed character.
                    var len = Caret.Position.X - AutoListPosition.X;
                    // Backspace (8) and space add no character to the match length.
                    if (e.KeyChar != 8 && e.KeyChar != ' ')
                        len += 1;
                    // A negative length means the caret is left of the list start, so the
                    // selection is left unchanged.
                    if (len >= 0)
                    {
                        key = key.Substring(AutoListPosition.X, len);
                        AutoListSelectedText = key;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("lanviTor.Windows.SyntaxBox ProcessAutoListAutoSelect", ex);
            }
        }
    }
}
