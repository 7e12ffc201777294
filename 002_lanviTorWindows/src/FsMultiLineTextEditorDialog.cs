/*
 * Shows a text in a multi-line editor and hands the edited text back only after an optional
 * validation callback approves it. The constructor builds the label, the text box and the button
 * bar and keeps the callback. The OK button's Click calls Accept, which passes the box's text to
 * the callback by reference, writes back whatever the callback left in it, and only on an OK
 * result stores Value and closes. Cancel closes through the form's CancelButton and leaves Value
 * as it was passed in.
 */
using System.Drawing;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    /// <summary>
    /// Dialog with a multi-line text box. OK runs the validation, which may rewrite the text; only
    /// an OK result closes the dialog with OK and sets Value.
    /// </summary>
    public class FsMultiLineTextEditorDialog : FsFormBase
    {
        /// <summary>
        /// The callback gets the text by reference so it can rewrite it; any result other than OK
        /// keeps the dialog open.
        /// </summary>
        public delegate DialogResult ValidateHandler(ref string text);

        private readonly TextBox textBox;
        private readonly ValidateHandler validate;

        public FsMultiLineTextEditorDialog(string title, string description, string value, bool readOnly, ValidateHandler validate)
        {
            this.validate = validate;
            // Value starts as the given text, so a dialog closed without OK still reports the
            // original.
            Value = value;
            Text = title;
            CloseWithEscapeKey = true;
            ShowInTaskbar = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(480, 360);

            var descriptionLabel = new Label { Text = description, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(4) };
            textBox = new TextBox
            {
                Multiline = true,
                AcceptsReturn = true,
                AcceptsTab = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                ReadOnly = readOnly,
                Dock = DockStyle.Fill,
                Text = value
            };
            // OK has no DialogResult of its own, so only Accept decides whether the form closes.
            var okButton = new Button { Text = "OK" };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            okButton.Click += (s, e) => Accept();
            // With right-to-left flow the first control added, Cancel, sits at the right edge and
            // OK sits to its left.
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);

            // Docking is laid out from the last-added control inward, so the button bar and the
            // label take the bottom and top edges before the text box fills what is left.
            Controls.Add(textBox);
            Controls.Add(descriptionLabel);
            Controls.Add(buttons);
            CancelButton = cancelButton;
        }

        public string Value { get; private set; }

        private void Accept()
        {
            var text = textBox.Text;
            var result = validate != null ? validate(ref text) : DialogResult.OK;
            // The rewritten text is shown even when validation refuses, so the user sees what the
            // callback changed.
            textBox.Text = text;
            if (result != DialogResult.OK)
            {
                return;
            }

            Value = text;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
