/*
 * Builds one demo window that drives the lanviTor controls. The constructor first sets the form
 * colour from a theme that has made a round trip through an XML file. It then stacks a token
 * editor, a motor grid, a tool row, an accordion and a status label, and fills the grid. Every
 * event handler reports what happened by writing to the shared status label. The tool row's filter
 * and the grid's own change handler both work on the grid field. Tokens reach the editor's parser
 * in the Shown event, not in the constructor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using lanviTor.Infrastructure;
using lanviTor.Windows;
using lanviTor.Windows.SyntaxBox;
using Alsing.SourceCode;

namespace lanviTor.Example
{
    /// <summary>
    /// One window calling each library: 001 (themes, tree nodes), 002 (Accordion, NumericTextBox,
    /// FsFilterTextBox, grid columns, CustomMessageBox) and 003 (the editor with tokens).
    /// </summary>
    public class ExampleForm : Form
    {
        private readonly Label status = new Label { Dock = DockStyle.Bottom, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
        /// <summary>
        /// This is a field rather than a local because both the filter box in the tool row and
        /// FillGrid use it. AllowUserToAddRows is off, so every row is a motor with a name in
        /// column 0. The filter casts that name to string and searches it, so no row there is
        /// without a name.
        /// </summary>
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Top, Height = 140, AllowUserToAddRows = false };

        public ExampleForm()
        {
            Text = "lanviTor example";
            Size = new Size(900, 600);
            ApplyTheme();

            // WinForms docks the last-added control first. The Fill editor goes in first so that
            // it takes the space the status label, accordion, tool row and grid leave. The tool
            // row is added after the grid, so it sits above the grid at the top.
            var editor = CreateEditor();
            Controls.Add(editor);
            Controls.Add(grid);
            Controls.Add(CreateToolRow(editor));
            Controls.Add(CreateAccordion());
            Controls.Add(status);
            FillGrid();

            // The parser reads the syntax resource through the editor's document, so it is named
            // once the editor is shown.
            Shown += (s, e) => FeedTokens((FsSyntaxBoxParserWithTokens)editor.Parser);
        }

        /// <summary>
        /// Exports a user theme to XML, imports it into a new collection and applies its colour.
        /// </summary>
        private void ApplyTheme()
        {
            // The colour applied comes from what Import reads back from this file in the temp
            // folder, not from the theme object built below.
            var path = Path.Combine(Path.GetTempPath(), "lanviTor.Example.themes.xml");
            var themes = new ExampleThemeCollection();
            themes.AddUserTheme("Sky", new ExampleTheme { WindowColor = Color.LightSteelBlue });
            themes.Export(path);

            var imported = new ExampleThemeCollection();
            imported.Import(path);
            ExampleTheme theme;
            // If the imported collection has no theme named Sky, the form keeps its default
            // BackColor.
            if (imported.TryGetTheme("Sky", out theme))
            {
                BackColor = theme.WindowColor;
            }
        }

        private Accordion CreateAccordion()
        {
            var accordion = new Accordion { Dock = DockStyle.Left, Width = 180 };
            // This is a 16-pixel red cross drawn at run time, used as the icon of Motor 2's Remove
            // button.
            var remove = new Bitmap(16, 16);
            using (var graphics = Graphics.FromImage(remove))
            {
                graphics.DrawLine(Pens.DarkRed, 3, 3, 12, 12);
                graphics.DrawLine(Pens.DarkRed, 12, 3, 3, 12);
            }

            // Tabs take the handlers ItemClicked has when they are added, so it is set first.
            accordion.ItemClicked += (s, e) => status.Text = e.ItemButtonTag != null
                ? "Button '" + e.ItemButtonTag + "' on " + e.Item.Text
                : "Clicked " + e.Item.Text;
            accordion.Tabs.Add(new AccordionTab("Motors", new[]
            {
                new AccordionItem("motor1", "Motor 1"),
                new AccordionItem("motor2", "Motor 2", itemButtons: new[] { new AccordionItemButton(remove, "Remove", "remove") })
            }));
            return accordion;
        }

        private Control CreateToolRow(FsSyntaxBoxControlWithTokens editor)
        {
            var row = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            // Speed takes 0 to 100 with one decimal digit. Accepted values and rejections, with
            // the rejection's reason, both go to the status label.
            var speed = new NumericTextBox { MinValue = 0, MaxValue = 100, NumberOfDecimalDigits = 1, Width = 80 };
            speed.ValueChanged += (s, e) => status.Text = "Speed: " + speed.Value;
            speed.ValueRejected += (s, e) => status.Text = "Rejected " + e.Value + ": " + e.Reason;

            var filter = new FsFilterTextBox { Width = 150, CueText = "Filter motors" };
            filter.TextChanged += (s, e) =>
            {
                foreach (DataGridViewRow gridRow in grid.Rows)
                {
                    // This hides each row whose name does not contain the trimmed filter text,
                    // ignoring case in the current culture. For example, "tor 2" leaves only Motor
                    // 2. An empty filter matches every row, because IndexOf of an empty string is
                    // 0.
                    gridRow.Visible = ((string)gridRow.Cells[0].Value).IndexOf(filter.Text.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0;
                }
            };

            var ask = new Button { Text = "Ask...", AutoSize = true };
            ask.Click += (s, e) =>
            {
                var answer = CustomMessageBox.Show("Save the motor table?", "Motors", Text, MessageBoxButtons.YesNoCancel, CustomMessageBoxIcon.Question, owner: this);
                status.Text = "Answer: " + answer;
            };

            // A template whose hotspot %a% starts as "x": Tab leaves it, and typing goes on after it.
            var template = new Button { Text = "Template", AutoSize = true };
            template.Click += (s, e) =>
            {
                editor.InsertTextAtCaret("go %a% end", true, new System.Collections.Generic.Dictionary<string, string> { { "a", "x" } });
                // Clicking the button took the focus, so it goes back to the editor for Tab and
                // typing to act on the new hotspot.
                editor.Focus();
            };

            var readOnly = new CheckBox { Text = "Read only", AutoSize = true, Margin = new Padding(3, 8, 3, 0) };
            readOnly.CheckedChanged += (s, e) => editor.ReadOnly = readOnly.Checked;

            row.Controls.AddRange(new Control[] { new Label { Text = "Speed %", AutoSize = true, Margin = new Padding(3, 8, 3, 0) }, speed, filter, ask, template, readOnly });
            return row;
        }

        private void FillGrid()
        {
            grid.Columns.Add("name", "Motor");
            grid.Columns.Add(new DataGridViewColorPickerColumn { HeaderText = "Colour" });
            grid.Columns.Add(new DataGridViewNumericTextBoxColumn(0, 3000, false, 0) { HeaderText = "RPM" });
            // Values follow the column order: name, colour, then RPM as a double.
            grid.Rows.Add("Motor 1", Color.Red, 1200.0);
            grid.Rows.Add("Motor 2", Color.Blue, 800.0);
            grid.CellValueChanged += (s, e) =>
            {
                // A row index of -1 is a column header cell, which has no row name to report.
                if (e.RowIndex >= 0)
                {
                    status.Text = grid.Rows[e.RowIndex].Cells[0].Value + ": " + grid.Columns[e.ColumnIndex].HeaderText + " = " + grid[e.ColumnIndex, e.RowIndex].FormattedValue;
                }
            };
        }

        private static FsSyntaxBoxControlWithTokens CreateEditor()
        {
            // A click in the gutter sets or clears a row's breakpoint.
            var editor = new FsSyntaxBoxControlWithTokens { Dock = DockStyle.Fill, AllowBreakPoints = true };
            // The parser is given the editor and the assembly holding the embedded syntax file.
            // The resource name itself is set later, in FeedTokens.
            editor.Parser = new FsSyntaxBoxParserWithTokens(editor)
            {
                ResourceAssembly = typeof(ExampleForm).Assembly,
                IsValidTokenChar = char.IsLetterOrDigit,
                EnabledBlockNames = new[] { "Text" }
            };
            return editor;
        }

        /// <summary>
        /// A small token tree: Motor with its members, and Wait. Ctrl+Space lists them, and "Motor."
        /// lists the members.
        /// </summary>
        private static void FeedTokens(FsSyntaxBoxParserWithTokens parser)
        {
            // This is the manifest name of the embedded Example.syn under the project's default
            // namespace.
            parser.SyntaxResourceName = "lanviTor.Example.Example.syn";
            var style = new TextStyle { ForeColor = Color.Blue };
            // Every token shares the one blue style; the lambda only saves repeating the four
            // property settings.
            Func<string, string, SyntaxBoxToken> token = (text, definition) => new SyntaxBoxToken { Text = text, Definition = definition, Style = style, CanExistInText = true };

            var motor = new TreeNode<SyntaxBoxToken>(token("Motor", "The motor"));
            motor.AddChild(token("Start", "Starts the motor"));
            motor.AddChild(token("Stop", "Stops the motor"));
            motor.AddChild(token("Speed", "Speed in percent"));
            // Motor is a root with three children and Wait is a root with none. Both roots go to
            // the parser in one UpdateTokens call.
            parser.UpdateTokens(new[] { motor, new TreeNode<SyntaxBoxToken>(token("Wait", "Waits a number of milliseconds")) });
        }
    }
}
