using System;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    /// <summary>
    /// The window CustomMessageBox shows: image on the left; caption, message, an optional custom
    /// row and the buttons on the right. The clicked button's DialogResult closes it.
    /// </summary>
    public class CustomMessageBoxForm : Form
    {
        private readonly PictureBox pictureBox;
        private readonly Label captionLabel;
        private readonly Label messageLabel;
        private readonly Panel customRowPanel;
        private readonly FlowLayoutPanel buttonPanel;

        public CustomMessageBoxForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);

            pictureBox = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(64, 64), Margin = new Padding(0, 0, 10, 0), Visible = false };
            captionLabel = new Label { AutoSize = true, MaximumSize = new Size(420, 0), Font = new Font(Font.FontFamily, Font.Size * 1.5f, FontStyle.Bold), Margin = new Padding(0, 0, 0, 8) };
            messageLabel = new Label { AutoSize = true, MaximumSize = new Size(420, 0), Margin = new Padding(0, 0, 0, 8) };
            customRowPanel = new Panel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Visible = false };
            buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, WrapContents = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Anchor = AnchorStyles.Top | AnchorStyles.Right, Margin = new Padding(0, 8, 0, 0) };

            var layout = new TableLayoutPanel { ColumnCount = 2, RowCount = 3, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            layout.Controls.Add(pictureBox, 0, 0);
            layout.SetRowSpan(pictureBox, 3);
            layout.Controls.Add(captionLabel, 1, 0);
            layout.Controls.Add(messageLabel, 1, 1);
            layout.Controls.Add(customRowPanel, 1, 2);
            // The buttons sit below the table in one row, which widens the box when needed.
            var column = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            column.Controls.Add(layout);
            column.Controls.Add(buttonPanel);
            Controls.Add(column);

            SetButtons(null, 0);
        }

        /// <summary>
        /// The window title.
        /// </summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// The large header above the message; hidden when empty.
        /// </summary>
        public string Caption
        {
            get { return captionLabel.Text; }
            set
            {
                captionLabel.Text = value;
                captionLabel.Visible = !string.IsNullOrEmpty(value);
            }
        }

        public string MessageText
        {
            get { return messageLabel.Text; }
            set { messageLabel.Text = value; }
        }

        public Image Image
        {
            get { return pictureBox.Image; }
            set
            {
                pictureBox.Image = value;
                pictureBox.Visible = value != null;
            }
        }

        /// <summary>
        /// Played when the box is shown; null plays nothing.
        /// </summary>
        public SystemSound Sound { get; set; }

        /// <summary>
        /// Null gives one OK button. The default button is the AcceptButton; a Cancel or No button
        /// becomes the CancelButton, so Escape answers with it.
        /// </summary>
        public void SetButtons(Button[] buttons, int defaultButtonIndex)
        {
            if (buttons == null || buttons.Length == 0)
            {
                buttons = new[] { new Button { Text = "OK", DialogResult = DialogResult.OK } };
            }

            buttonPanel.Controls.Clear();
            // The panel flows right to left, so the last button is added first.
            foreach (var button in buttons.Reverse())
            {
                button.AutoSize = true;
                buttonPanel.Controls.Add(button);
            }

            AcceptButton = buttons[Math.Max(0, Math.Min(defaultButtonIndex, buttons.Length - 1))];
            CancelButton = buttons.FirstOrDefault(b => b.DialogResult == DialogResult.Cancel)
                           ?? buttons.FirstOrDefault(b => b.DialogResult == DialogResult.No);
        }

        /// <summary>
        /// A control shown between the message and the buttons; null shows none.
        /// </summary>
        public void SetCustomRow(Control control)
        {
            customRowPanel.Controls.Clear();
            customRowPanel.Visible = control != null;
            if (control != null)
            {
                customRowPanel.Controls.Add(control);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            var button = AcceptButton as Button;
            if (button != null)
            {
                button.Focus();
            }

            if (Sound != null)
            {
                Sound.Play();
            }
        }
    }
}
