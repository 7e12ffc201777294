/*
 * Declares what a syntax box parser adds to IParser: events asking the control to refresh or
 * reload icons, a highlighting switch, and auto-list building at the caret.
 */
using System;
using System.Collections.Generic;
using Alsing.SourceCode.SyntaxDocumentParsers;
using Alsing.SourceCode;
using System.Windows.Forms;

namespace lanviTor.Windows.SyntaxBox
{
    public interface IFSSyntaxBoxParser : IParser
    {
        event EventHandler SyntaxBoxControlRefreshNeeded;
        event EventHandler IconsUpdated;

        List<System.Drawing.Image> AutoListIcons { get; }
        bool EnableSyntaxHighlighting { get; set; }
        char MemberAccessCharacter { get; set; }

        void Load();
        void Clear();
        /// <summary>
        /// Results come back through out parameters: the item list, an index and the text to
        /// select.
        /// </summary>
        bool ProcessAutoList(char? c, Alsing.Windows.Forms.SyntaxBox.Caret caret, out AutoListItemList list, out int i, out string autoListSelectedText);
    }

}
