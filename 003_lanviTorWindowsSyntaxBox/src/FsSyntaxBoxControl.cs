/*
 * Extends the SyntaxBox editor with template insertion, hotspot navigation, an AutoList driven by
 * a pluggable parser, and an edit context menu. InsertTextAtCaret walks the text and turns marker
 * characters into caret placements, line breaks and hotspots. Hotspot names are looked up in a
 * template dictionary, and the resulting ranges are stored on the Document. Tab, Shift+Tab and
 * Enter reach the hotspot navigation through keyboard actions placed ahead of the existing ones.
 * CheckHotspots runs on every text change and keeps hotspot columns in step with edits by
 * comparing rows to a snapshot taken at insertion. The parser is wired only after OnLoad outside
 * design mode, or on assignment once loaded; the key handlers then ask it for AutoList items,
 * whose icons map to indexes in a shared image list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Alsing.SourceCode;
using Alsing.Windows.Forms.SyntaxBox;
using Alsing.Windows.Forms;
using lanviTor.Infrastructure;

namespace lanviTor.Windows.SyntaxBox {
    public class FsSyntaxBoxControl : SyntaxBoxControl {
        /// <summary>
        /// Marks where the caret should land after a processed insertion; if the text holds
        /// several, each overwrites the saved position, so the last one wins.
        /// </summary>
        public const char CARET_POSITION_HOLDER = '\x1C';
        /// <summary>
        /// Brackets a hotspot name in processed text, as in %name%: an opening one records a start
        /// point, and a closing one whose name is in the dictionary inserts the replacement.
        /// </summary>
        public const char HOTSPOT_SEPARATOR = '%';

        // '\r' is Enter for Windows; '%' is hotspot separator.
        static readonly char[] INSERT_TEXT_DELIMITERS = new char[] { '\r', CARET_POSITION_HOLDER, HOTSPOT_SEPARATOR };

        [Description("Gets or Sets if the AutoList is enabled.")]
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("Behavior - AutoList")]
        public bool AutoListEnabled {
            // Inverts the base DisableAutoList flag, so the two always hold opposite values.
            get { return !DisableAutoList; }
            set { DisableAutoList = !value; }
        }

        /// <summary>
        /// Parser icons followed by the ambiguous-name icon, rebuilt by UpdateAutoListIcons;
        /// ShowAutoList finds an item's icon here by reference, and its position is the index into
        /// the base ImageList.
        /// </summary>
        private List<Image> autoListIcons;
        [Description("Gets or Sets if the AutoList is enabled.")]
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("Behavior - AutoList")]
        public bool AutoListAutoSelect { get; set; }

        // This property is "obscolete" since we use a List<Image> but the designer wants this property...
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] // We have disabled our use of this property
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public ImageList AutoListIcons { get { return null; } set { } }

        /// <summary>
        /// Icon for items whose HasAmbiguity is set; it is appended after the parser icons, and a
        /// null value gets a blank 16x16 bitmap in its slot.
        /// </summary>
        protected Image AutoListAmbiguousNameIcon { get; set; }

        [Category("Behavior")]
        [Browsable(true)]
        [Description("Gets or Sets if the control can display breakpoints or not.")]
        [DefaultValue(false)]
        public new bool AllowBreakPoints {
            get { return base.AllowBreakPoints; }
            set { base.AllowBreakPoints = value; }
        }

        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        public override string Text {
            get { return Document.Text; }
            set {
                Document.Text = string.Empty;
                InsertTextAtCaret(value, false);
            }
        }

        [DefaultValue(true)]
        [Browsable(true)]
        public bool EnableSyntaxHighlighting {
            get {
                return Parser != null && Parser.EnableSyntaxHighlighting;
            }
            set {
                if (Parser != null) { Parser.EnableSyntaxHighlighting = value; }
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool MemberAccessCharacterCompletesAutoList { get; set; }

        [DefaultValue(true)]
        public override bool CopyAsRTF {
            get {
                return base.CopyAsRTF;
            }
            set {
                base.CopyAsRTF = value;
            }
        }

        [Browsable(false)]
        public bool AnyWindowVisible {
            get { return AutoListVisible || InfoBrowserVisible || InfoTipVisible; }
        }

        // This prevents the designer from adding a NEW concrete Parser to the control...
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IFSSyntaxBoxParser Parser {
            get { return syntaxBoxParser; }
            // Before OnLoad the parser is only stored and OnLoad wires it; after load it is wired
            // at once.
            set {
                syntaxBoxParser = value;
                if (FormLoaded) { InitializeParser(); }
            }
        }
        private IFSSyntaxBoxParser syntaxBoxParser;

        public FsSyntaxBoxControl() {

            AutoListEnabled = true;
            AutoListAutoSelect = true;

            // Dont allow users to add breakpoints as default.
            AllowBreakPoints = false;

            // Default to RTF.
            CopyAsRTF = true;

            // Leaving the control or losing focus closes the AutoList.
            Leave += (s, e) => HideAutoList();
            LostFocus += (s, e) => HideAutoList();

            InitializeContextMenu();

            // These are a bit of a hack because the good ones can't be overridden....
            // Example of the issue if we just use HandleTab() for instance:
            // http://wiki.sharpdevelop.net/Forum.ashx?message=1749
            KeyboardActions.Insert(0, new KeyboardAction2(Keys.Tab, false, false, false, false, HandleTab));
            // Each Insert(0) pushes earlier entries down, so the three actions end up in the order
            // Enter, Shift+Tab, Tab, all ahead of the actions that were already there.
            KeyboardActions.Insert(0, new KeyboardAction2(Keys.Tab, true, false, false, false, GoToPreviousHotspot));
            // Enter also advances through hotspots; when the caret is in no hotspot the handler
            // returns false.
            KeyboardActions.Insert(0, new KeyboardAction2(Keys.Enter, false, false, false, false, GoToNextHotspot));
        }

        /// <summary>
        /// The items are enabled on each opening rather than at build time, because ReadOnly, the
        /// selection and the clipboard can change between openings.
        /// </summary>
        private void InitializeContextMenu() {
            ToolStripMenuItem undoToolStripMenuItem = new ToolStripMenuItem("Undo", null, (s, e) => Undo());
            ToolStripMenuItem redoToolStripMenuItem = new ToolStripMenuItem("Redo", null, (s, e) => Redo());
            ToolStripMenuItem cutToolStripMenuItem = new ToolStripMenuItem("Cut", null, (s, e) => Cut());
            ToolStripMenuItem copyToolStripMenuItem = new ToolStripMenuItem("Copy", null, (s, e) => Copy());
            ToolStripMenuItem pasteToolStripMenuItem = new ToolStripMenuItem("Paste", null, (s, e) => Paste());
            ToolStripMenuItem deleteToolStripMenuItem = new ToolStripMenuItem("Delete", null, (s, e) => Delete());
            ToolStripMenuItem selectAllToolStripMenuItem = new ToolStripMenuItem("Select All", null, (s, e) => SelectAll());

            contextMenu = new ContextMenuStrip();
            contextMenu.Items.AddRange(new ToolStripItem[] {
                undoToolStripMenuItem,
                redoToolStripMenuItem,
                new ToolStripSeparator(),
                cutToolStripMenuItem,
                copyToolStripMenuItem,
                pasteToolStripMenuItem,
                deleteToolStripMenuItem,
                new ToolStripSeparator(),
                selectAllToolStripMenuItem });
            // Editing items need !ReadOnly, while Copy needs only a selection; any AutoList or tip
            // windows are closed so they do not overlap the menu.
            contextMenu.Opening += (s, e) => {
                undoToolStripMenuItem.Enabled = !ReadOnly && CanUndo;
                redoToolStripMenuItem.Enabled = !ReadOnly && CanRedo;
                cutToolStripMenuItem.Enabled = !ReadOnly && CanCopy;
                copyToolStripMenuItem.Enabled = CanCopy;
                pasteToolStripMenuItem.Enabled = CanPaste && !ReadOnly;
                deleteToolStripMenuItem.Enabled = !ReadOnly && CanCopy;

                HideAllWindows();
            };
            // Also kept in the field so that Dispose can release it.
            ContextMenuStrip = contextMenu;
        }

        /// <summary>
        /// Resets text, selection and parser state; each reference is null-checked first. It is
        /// virtual so subclasses can clear more.
        /// </summary>
        public virtual void Clear() {
            Document.Text = "";
            if (Selection != null) { Selection.ClearSelection(); }
            if (Parser != null) { Parser.Clear(); }
        }

        /// <summary>
        /// With processText false the text is inserted verbatim at the caret. With processText true
        /// it is consumed chunk by chunk: each piece up to the next delimiter is inserted and the
        /// caret moved to its end. A "\r\n" pair becomes an InsertEnter call, the caret marker
        /// saves a position, and hotspot separators open or close hotspots. All inserts form one
        /// undo step.
        /// </summary>
        public void InsertTextAtCaret(string text, bool processText = false, Dictionary<string, string> templateDictionary = null) {

            // Returning here, before StartUndoCapture, records no empty undo step.
            if (string.IsNullOrEmpty(text)) return;

            TextPoint position = null; // Used for the position of CARET_POSITION_HOLDER.
            // To support AEL abbreviations, we will remember the position we actually invoked the insertion at...
            TextPoint finalPositionAfterInsertion = Caret.Position;

            // Paired with EndUndoCapture at the end, so every insert of this call is grouped.
            Document.StartUndoCapture();

            if (Selection.IsValid) {
                Selection.ClearSelection();
            }

            // The map exists only when a dictionary is given; a separator opens a hotspot only in
            // that case, so without a dictionary no hotspot is ever built.
            Dictionary<string, HotspotRange> hotspots = null;
            if (templateDictionary != null) {
                hotspots = new Dictionary<string, HotspotRange>();
            }

            if (processText) {
                int index;
                // Where the text after an opening separator began; null means no hotspot is open.
                TextPoint hotspotStartPosition = null;
                do {
                    // Example: "a%i%b" with {"i":"idx"} at (0,0). "a" goes in and the start is
                    // (1,0). "i" closes the hotspot, so "idx" goes in, ending at (4,0), and a
                    // range 1..4 on row 0 is added. The tail "b" then ends at (5,0).
                    index = text.IndexOfAny(INSERT_TEXT_DELIMITERS);
                    // The last tail is inserted at the caret, which the earlier branches left at
                    // finalPositionAfterInsertion.
                    if (index == -1) {
                        // No special characters found, just insert the text.
                        finalPositionAfterInsertion = Document.InsertText(text, Caret.Position.X, Caret.Position.Y);
                    } else {
                        string subtext = text.Substring(0, index);
                        string replacement;

                        // A separator closes a hotspot only when one is open, the name has no line
                        // break, and the dictionary knows the name. Otherwise the else branch
                        // inserts the name as ordinary text, and a hotspot that was already open
                        // stays open.
                        if (text[index] == HOTSPOT_SEPARATOR
                            && hotspotStartPosition != null
                            && !subtext.Contains('\n')
                            && templateDictionary.TryGetValue(subtext, out replacement)) {

                                // A hotspot was started earlier and templateDictionary has a value for this hotspot.
                                // Simply add the value to the document which will extend the document; don't update indexes etc...
                                finalPositionAfterInsertion = Document.InsertText(replacement, finalPositionAfterInsertion.X, finalPositionAfterInsertion.Y);
                                Caret.SetPos(finalPositionAfterInsertion);

                                // We don't support multi row hotspots so ignore them:
                                if (hotspotStartPosition.Y == finalPositionAfterInsertion.Y) {
                                    HotspotRange range;
                                    // A name seen again becomes a passive range of the first
                                    // hotspot with that name, so navigation visits only the first
                                    // occurrence.
                                    if (hotspots.TryGetValue(subtext, out range)) {
                                        range.AddPassiveRange(new TextRange(hotspotStartPosition.X, hotspotStartPosition.Y, finalPositionAfterInsertion.X, finalPositionAfterInsertion.Y));
                                    } else {
                                        // The range runs from the opening point to the end of the
                                        // replacement, on one row.
                                        hotspots.Add(subtext, new HotspotRange(subtext, hotspotStartPosition.X, hotspotStartPosition.Y, finalPositionAfterInsertion.X, finalPositionAfterInsertion.Y));
                                    }
                                }

                                // Skips the closing separator; the name itself never enters the
                                // document.
                                text = text.Substring(index + 1);
                                hotspotStartPosition = null;
                        } else {
                            // Some processing needed
                            finalPositionAfterInsertion = Document.InsertText(subtext, finalPositionAfterInsertion.X, finalPositionAfterInsertion.Y);
                            Caret.SetPos(finalPositionAfterInsertion);

                            // A "\r\n" pair is consumed as one line break. A '\r' followed by
                            // anything else, or at the end of the text, matches no case in the
                            // switch below and is dropped.
                            if ((text.Length > index + 1) && text[index] == '\r' && text[index + 1] == '\n') {
                                text = text.Substring(index + 2);
                                InsertEnter(); // Added this since the document still has a single character for NewLine.
                            } else {
                                switch (text[index]) {
                                    case CARET_POSITION_HOLDER:
                                        // Each marker overwrites the previous one, so the last
                                        // marker decides the final caret position.
                                        position = finalPositionAfterInsertion;
                                        break;
                                    case HOTSPOT_SEPARATOR:
                                        // If templateDictionary is null then show % as normal text, ignore it:
                                        if (hotspotStartPosition == null && templateDictionary != null) {
                                            hotspotStartPosition = finalPositionAfterInsertion;
                                        }
                                        break;
                                }
                                text = text.Substring(index + 1);
                            }
                        }
                    }
                } while (index > -1 && text.Length > 0);
            } else {
                // pure text insertion
                finalPositionAfterInsertion = Document.InsertText(text, Caret.Position.X, Caret.Position.Y);
            }

            // In smart or C-style indent modes, the caret's row is outdented when the document
            // flags it as needing it.
            if (Indent == IndentStyle.SmartIndent || Indent == IndentStyle.CStyle) {
                if (Caret.CurrentRow.ShouldOutdent) { OutdentEndRow(); }
            }

            // Without hotspots the caret goes to the marker position, or else to the end of the
            // insertion, and hotspot state left from an earlier insertion is cleared.
            if (Is.NullOrEmpty(hotspots)) {
                Caret.SetPos(position ?? finalPositionAfterInsertion);
                Caret.CaretMoved(false);
                Document.ActiveHotspots = null;
                Document.PassiveHotspots = null;
            } else {
                // Snapshot of every row's text; CheckHotspots diffs against it to find the column
                // an edit touched.
                textHotspot = Document.Select(row => row.Text).ToArray();
                Document.ActiveHotspots = hotspots.Values.ToArray();
                // The passive ranges of all hotspots are flattened into one array.
                Document.PassiveHotspots = hotspots.Values.Where(range => (range.PassiveRanges != null)).SelectMany(range => range.PassiveRanges).ToArray();

                // GoToNextHotspot moves the caret here after the last hotspot.
                caretPositionAfterHotSpots = position ?? finalPositionAfterInsertion;

                // Position the caret at the first "hotspot":
                HotspotRange firstHotSpot = hotspots.Values.First();
                // Selection.UpdateBounds(firstHotSpot) simply sets the right values, but no tracking
                Selection.UpdateBounds(firstHotSpot);
                // Caret.SetPos() simply sets the position of the caret in the control and sets the secondary caret (for column selection)
                Caret.SetPos(new TextPoint(firstHotSpot.LastColumn, firstHotSpot.LastRow));
            }

            Document.EndUndoCapture();
        }
        /// <summary>
        /// Set when hotspots become active, and read when navigation leaves the last one.
        /// </summary>
        private TextPoint caretPositionAfterHotSpots;
        /// <summary>
        /// Per-row text from when hotspots became active; it is null whenever hotspot mode ends,
        /// and a row is updated each time an edit inside a hotspot is accepted.
        /// </summary>
        private string[] textHotspot;
        private ContextMenuStrip contextMenu;
       
        /// <summary>
        /// After the base save, the document is marked unmodified.
        /// </summary>
        public override void Save(string filename) {
          base.Save(filename);
          Document.Modified = false;
        }

        /// <summary>
        /// After the base open, the selection and the parser state from the previous document are
        /// cleared.
        /// </summary>
        public override void Open(string filename) {
            base.Open(filename);
            if (Selection != null) { Selection.ClearSelection(); }
            if (Parser != null) { Parser.Clear(); }
            Document.ForceParseAll(); // To un-color the words in the replaced document we need to parse it...
        }

        // Can be used in the unload event of the parent form since we don't want 1 AutoList window per SyntaxBoxControl
        public void HideAllWindows() {
            AutoListVisible = false;
            InfoBrowserVisible = false;
            InfoTipVisible = false;
            CustomToolTipPosition = null;
        }

        /// <summary>
        /// Tells a caller whether Tab, Shift+Tab or Enter would be taken by hotspot navigation,
        /// using the same caret-in-range test as the navigation methods; other keys, or no active
        /// hotspots, give false. Both range ends are included, so a caret just after a hotspot's
        /// last character counts.
        /// </summary>
        public bool HotspotCaptureWillCaptureKey(Keys keyData) {
            if (Document.ActiveHotspots == null) { return false; }

            switch (keyData) {
                case Keys.Tab:
                case Keys.Tab | Keys.Shift:
                case Keys.Enter:
                    Alsing.SourceCode.TextPoint caretPosition = Caret.Position;
                    int index = Array.FindIndex(Document.ActiveHotspots, range =>
                        range.FirstRow == caretPosition.Y &&
                        range.FirstColumn <= caretPosition.X &&
                        range.LastColumn >= caretPosition.X);
                    return index > -1;
            }
            return false;
        }

        /// <summary>
        /// Set only by OnLoad outside design mode; the Parser setter reads it to decide whether to
        /// wire the parser now.
        /// </summary>
        protected bool FormLoaded { get; private set; }
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // At RT the form has loaded (OnLoad is triggered when the form is actually displayed)
            // and are able to request the colorer so we add some event handlers:
            if (!DesignMode) {
                FormLoaded = true;
                InitializeParser();
            }
        }

        /// <summary>
        /// Subscribes to the parser's refresh and icon events, hands it the document, then loads
        /// it; InvokeIfRequired runs the icon rebuild on the control's thread.
        /// </summary>
        protected virtual void InitializeParser() {
            if (Parser == null) { return; }
            Parser.SyntaxBoxControlRefreshNeeded += (s, e) => HideAutoList();
            Parser.IconsUpdated += (s, e) => this.InvokeIfRequired(UpdateAutoListIcons);
            Parser.Document = Document;
            Parser.Load();
        }

        /// <summary>
        /// After base handling, Ctrl+Space opens the AutoList with no trigger character and is
        /// marked handled even if the list is already open. Plain Space closes the list unless
        /// Space is a completion key, and Delete, Left and Right close it. Exceptions are logged
        /// rather than rethrown.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            try {
                base.OnKeyDown(e);
                if (!e.Handled && Parser != null && AutoListEnabled && !ReadOnly) {
                    switch (e.KeyCode) {
                        case Keys.Space:
                            // Ctrl+Space pops up the AutoList
                            if (e.Control) {
                                if (!AutoListVisible) {
                                    Selection.ClearSelection();
                                    ProcessAutoList();
                                }
                                e.Handled = true;
                            } else if (!AutoListCompleteKeys.Contains(Keys.Space)) {
                                HideAutoList();
                            }
                            break;
                        case Keys.Delete:
                        case Keys.Left:
                        case Keys.Right:
                            HideAutoList();
                            break;
                    }
                }
            }
            catch (Exception x) {
                Logger.Error("lanviTor.Windows.SyntaxBox OnKeyDown", x);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e) {
            try {
                base.OnKeyPress(e);

                if (e.Handled || Parser == null || !AutoListEnabled || ReadOnly) {
                    return;
                }

                // The member access character first commits the highlighted item; the character
                // itself is then passed on to ProcessAutoList below like any other.
                if (MemberAccessCharacterCompletesAutoList && e.KeyChar == Parser.MemberAccessCharacter && AutoListVisible) {
                    /* Asing.Windows.Forms.SyntaxBox.AutoListInsertSelectedText() doesn't use the AutoListSelectedText but
                     * instead queries the AutoListItemList for the same value. So to complete an item from the object 
                     * model we need to do a bit of a work around where we first "discover" the text and then we apply it:
                     * */
                    string selectedText = AutoListSelectedText;
                    // An empty selected text means there is nothing to commit.
                    if (selectedText != "") {
                        AutoListInsertSelectedText();
                    }
                }

                // Backspace only refreshes a list that is already open, and space is left to
                // OnKeyDown; every other character goes to the parser, and its match result is
                // written to e.Handled.
                switch (e.KeyChar) {
                    case '\b':
                        if (AutoListVisible) {
                            ProcessAutoList(e.KeyChar);
                        }
                        break;
                    case ' ':
                        break;
                    default:
                        e.Handled = ProcessAutoList(e.KeyChar);
                        break;
                }
                // Called after every key that gets past the early return, including space and
                // backspace.
                ProcessAutoListAutoSelect(e);
            }
            catch (Exception x) {
                Logger.Error("lanviTor.Windows.SyntaxBox OnKeyPress", x);
            }
        }

        /// <summary>
        /// On key release, when the control is editable, highlighting is on and no popup is open, a
        /// subclass may return text from AppendTextOnKeyUp. That text is inserted processed, so
        /// markers and "\r\n" are honoured, and the AutoList may open right after. No dictionary is
        /// passed, so no hotspots result.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e) {
            try {
                base.OnKeyUp(e);
                if (!ReadOnly && EnableSyntaxHighlighting && !AnyWindowVisible) {
                    bool openIntellisense;
                    string text = AppendTextOnKeyUp(e, Caret, out openIntellisense);
                    if (!string.IsNullOrEmpty(text)) {
                        InsertTextAtCaret(text, true);
                        if (openIntellisense) { ProcessAutoList(); }
                    }
                }
            }
            catch (Exception x) {
                Logger.Error("lanviTor.Windows.SyntaxBox OnKeyUp", x);
            }
        }

        /// <summary>
        /// Stops CheckHotspots from re-entering itself; it is reset in its finally block.
        /// </summary>
        bool checkingHotspots;
        /// <summary>
        /// Every text change re-checks the hotspot ranges against the edit.
        /// </summary>
        protected override void OnTextChanged(EventArgs e) {
            base.OnTextChanged(e);

            CheckHotspots();
        }

        /// <summary>
        /// Closes every popup once an item has been inserted.
        /// </summary>
        protected override void OnAutoListTextSelected(AutoListTextSelectedEventArgs e) {
            base.OnAutoListTextSelected(e);
            HideAllWindows();
        }

        /// <summary>
        /// Compares each row to the snapshot. At the first row that differs, it finds the hotspot
        /// covering the first changed column, moves that hotspot's end and the later hotspots on
        /// the row by the length change, and updates its Text. Example: row "aidxb" with a hotspot
        /// at 1..4; typing Z at column 2 gives "aiZdxb", so the end becomes 5 and the Text becomes
        /// "iZdx".
        /// </summary>
        private void CheckHotspots() {
            if (Document == null ||
                Document.ActiveHotspots == null ||
                checkingHotspots) {
                return;
            }

            checkingHotspots = true;
            try {
                // A changed row count, such as a line added or removed, ends hotspot mode.
                if (textHotspot == null ||
                    textHotspot.Length != Document.Count) {
                    Document.ActiveHotspots = null;
                    Document.PassiveHotspots = null;
                    textHotspot = null;
                    return;
                }

                for (int i = 0; i < Document.Count; i++) {
                    Row row = Document[i];
                    string hotspot = textHotspot[i];
                    if (row.Text == hotspot) {
                        continue;
                    }

                    HotspotRange[] hotspots = Document.ActiveHotspots.OfType<HotspotRange>().Where(range => range.FirstRow == i).OrderBy(range => range.FirstColumn).ToArray();
                    // A change on a row that holds no hotspot ends hotspot mode.
                    if (hotspots.Length == 0) {
                        Document.ActiveHotspots = null;
                        Document.PassiveHotspots = null;
                        textHotspot = null;
                        return;
                    }

                    // Finds the first column that differs; when one text is a prefix of the other,
                    // the change is at the end of the shorter one, so "ab" to "abc" gives 2.
                    int changedColumn = -1;
                    for (int j = 0; j < row.Text.Length && j < hotspot.Length; j++) {
                        if (row.Text[j] != hotspot[j]) {
                            changedColumn = j;
                            break;
                        }
                    }
                    if (changedColumn < 0) {
                        changedColumn = Math.Min(row.Text.Length, hotspot.Length);
                    }

                    // Both ends are inclusive, so typing right after a hotspot's last character
                    // grows that hotspot.
                    HotspotRange changedRange = hotspots.FirstOrDefault(range =>
                                                        range.FirstColumn <= changedColumn &&
                                                        range.LastColumn >= changedColumn);

                    // An edit outside every hotspot ends hotspot mode.
                    if (changedRange == null) {
                        Document.ActiveHotspots = null;
                        Document.PassiveHotspots = null;
                        textHotspot = null;
                        return;
                    }

                    // The whole length difference is credited to this one hotspot.
                    int change = row.Text.Length - hotspot.Length;
                    changedRange.LastColumn += change;
                    if (changedRange.LastColumn < changedRange.FirstColumn) {
                        Document.ActiveHotspots = null;
                        Document.PassiveHotspots = null;
                        textHotspot = null;
                        return;
                    }

                    // A range reaching past the row end gets empty text rather than a Substring
                    // call.
                    if (changedRange.LastColumn > row.Text.Length) {
                        changedRange.Text = String.Empty;
                    } else {
                        changedRange.Text = row.Text.Substring(changedRange.FirstColumn, changedRange.LastColumn - changedRange.FirstColumn);
                    }

                    // Only hotspots starting to the right on the same row are shifted.
                    foreach (HotspotRange range in hotspots.Where(range => range.FirstColumn > changedRange.FirstColumn)) {
                        range.FirstColumn += change;
                        range.LastColumn += change;
                    }

                    // The snapshot row is updated so the next edit diffs against the current text;
                    // only one row is handled per call.
                    textHotspot[i] = row.Text;
                    return;
                }
                // Note there was no change and thus all positions are the same.
                Refresh();
            }
            catch (Exception x) {
                // Any exception ends hotspot mode and is logged.
                Document.ActiveHotspots = null;
                Document.PassiveHotspots = null;
                textHotspot = null;
                Logger.Error("FsSyntaxBoxControl.CheckHotspots error", x);
            }
            finally {
                // Make sure to always reset this so that fEdit is responsive next time never mind how exit the method.
                checkingHotspots = false;
            }
        }

        /// <summary>
        /// The default returns null, so OnKeyUp inserts nothing; an override may return text using
        /// the same markers that InsertTextAtCaret handles when processText is true.
        /// </summary>
        protected virtual string AppendTextOnKeyUp(KeyEventArgs keyEventArgs, Caret caret, out bool openIntellisense) {
            openIntellisense = false;
            return null;
        }

        /// <summary>
        /// Rebuilds the base ImageList in the same order as autoListIcons, so an index into one is
        /// an index into the other.
        /// </summary>
        private void UpdateAutoListIcons() {
            if (Parser == null) { return; }

            autoListIcons = Parser.AutoListIcons;
            // Appended last, after all the parser icons.
            autoListIcons.Add(AutoListAmbiguousNameIcon);
            base.AutoListIcons.Images.Clear();
            // ImageList takes no null image, so a missing icon keeps its index as a blank one.
            base.AutoListIcons.Images.AddRange(autoListIcons.Select(image => image ?? new Bitmap(16, 16)).ToArray());
        }

        /// <summary>
        /// Used as the handler for Leave, LostFocus and the parser's refresh event.
        /// </summary>
        protected void HideAutoList() {
            AutoListVisible = false;
        }

        // c == null means the AutoList should be shown at all times.
        private bool ProcessAutoList(char? c = null) {
            // A non-empty list is shown at column x of the caret's row. An empty list closes the
            // AutoList, and any selectText the parser returns is then inserted at once without
            // showing a list. The parser's match flag is returned; on an exception every window
            // closes and false is returned.
            try {
                AutoListItemList list; int x; string selectText;
                bool match = Parser.ProcessAutoList(c, Caret, out list, out x, out selectText);

                if (list != null && list.Count > 0) {
                    ShowAutoList(list, x);
                } else {
                    HideAutoList();
                    if (selectText != null) {
                        AutoListSelectedText = selectText;
                        AutoListInsertSelectedText();
                    }
                }
                return match;
            }
            catch (Exception x) {
                HideAllWindows();
                Logger.Error("lanviTor.Windows.SyntaxBox ProcessAutoList", x);
                return false;
            }
        }

        // Hook for deriving classes:
        protected virtual void ProcessAutoListAutoSelect(KeyPressEventArgs e) { }

        /// <summary>
        /// Loads items between AutoListBeginLoad and AutoListEndLoad. Ambiguous items use the
        /// ambiguous-name icon, an image not found in autoListIcons falls back to index 0, and each
        /// item's text is both the shown text and the inserted text.
        /// </summary>
        private void ShowAutoList(AutoListItemList list, int x) {
            AutoListBeginLoad();
            AutoListClear();

            foreach (AutoListItem item in list) {
                int imageIndex = autoListIcons.IndexOf(item.HasAmbiguity ? AutoListAmbiguousNameIcon : item.AutoListImage);
                if (imageIndex < 0) {
                    imageIndex = 0; // No image, be safe for client code.
                }

                AutoListAdd(
                    item.Text,
                    item.Text,
                    item.ToolTip,
                    imageIndex,
                    item.Style.ForeColor,
                    item.Style.BackColor,
                    item.NonSelectable);
            }

            AutoListEndLoad();
            AutoListPosition = new TextPoint(x, Caret.Position.Y);
            AutoListVisible = true;
        }

        /// <summary>
        /// Reaches the active edit view through the split-view parent's _ActiveView;
        /// InsertTextAtCaret uses it for each "\r\n".
        /// </summary>
        private void InsertEnter() {
            ((EditViewControl)((Alsing.Windows.Forms.CoreLib.SplitViewParentControl)this)._ActiveView).InsertEnter();
        }
        /// <summary>
        /// Same route to the active edit view, used after insertion in smart or C-style indent
        /// modes.
        /// </summary>
        private void OutdentEndRow() {
            ((EditViewControl)((Alsing.Windows.Forms.CoreLib.SplitViewParentControl)this)._ActiveView).OutdentEndRow();
        }

        /// <summary>
        /// Returns whether Tab was handled; the only handling here is hotspot navigation.
        /// </summary>
        protected virtual bool HandleTab() {
            // We only support hotspots for now.
            return GoToNextHotspot();
        }

        /// <summary>
        /// Finds the hotspot holding the caret in array order, then selects the next one with the
        /// caret at its end. From the last hotspot it clears hotspot mode and moves the caret to
        /// caretPositionAfterHotSpots. With the caret in no hotspot it returns false.
        /// </summary>
        private bool GoToNextHotspot() {
            if (Document.ActiveHotspots != null) {
                TextPoint caretPosition = Caret.Position;
                int index = Array.FindIndex(Document.ActiveHotspots, range =>
                    range.FirstRow == caretPosition.Y &&
                    range.FirstColumn <= caretPosition.X &&
                    range.LastColumn >= caretPosition.X);
                if (index > -1) {
                    if (index == Document.ActiveHotspots.Length - 1) {
                        Document.ActiveHotspots = null;
                        Document.PassiveHotspots = null;
                        Caret.SetPos(caretPositionAfterHotSpots);
                        Caret.CaretMoved(false);
                    } else {
                        // Selection.UpdateBounds() simply sets the right values, but no tracking
                        Selection.UpdateBounds(Document.ActiveHotspots[index + 1]);
                        // Caret.SetPos() simply sets the position of the caret in the control and sets the secondary caret (for column selection)
                        Caret.SetPos(new TextPoint(Selection.LastColumn, Selection.LastRow));
                    }
                    // It's important to signal that we "handled" the event from AEL.
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Selects the hotspot before the one holding the caret; on the first hotspot nothing
        /// moves, but it still returns true.
        /// </summary>
        private bool GoToPreviousHotspot() {
            if (Document.ActiveHotspots != null) {
                TextPoint caretPosition = Caret.Position;
                int index = Array.FindIndex(Document.ActiveHotspots, range =>
                    range.FirstRow == caretPosition.Y &&
                    range.FirstColumn <= caretPosition.X &&
                    range.LastColumn >= caretPosition.X);
                if (index > -1) {
                    if (index != 0) {
                        // Selection.UpdateBounds() simply sets the right values, but no tracking
                        Selection.UpdateBounds(Document.ActiveHotspots[index - 1]);
                        // Caret.SetPos() simply sets the position of the caret in the control and sets the secondary caret (for column selection)
                        Caret.SetPos(new TextPoint(Selection.LastColumn, Selection.LastRow));
                    }
                    // It's important to signal that we "handled" the event from AEL.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Releases the context menu built in InitializeContextMenu before the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (contextMenu != null ) {
                    contextMenu.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
