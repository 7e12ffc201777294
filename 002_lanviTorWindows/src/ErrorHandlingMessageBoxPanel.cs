using System.Windows.Forms;

namespace lanviTor.Windows
{
    /// <summary>
    /// The check box row ErrorHandlingMessageBox adds to the message box. SendLogs is kept in a
    /// field, so it can be read after the dialog has disposed the panel.
    /// </summary>
    public class ErrorHandlingMessageBoxPanel : Panel
    {
        private const string DEFAULT_SEND_LOGS_TEXT = "Send the log files to the developer with the error report";

        private readonly CheckBox checkBox;
        private bool sendLogs;

        public ErrorHandlingMessageBoxPanel()
        {
            checkBox = new CheckBox { Text = DEFAULT_SEND_LOGS_TEXT, AutoSize = true, Dock = DockStyle.Fill };
            checkBox.CheckedChanged += (s, e) => sendLogs = checkBox.Checked;
            Controls.Add(checkBox);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        public string SendLogsText
        {
            get { return checkBox.Text; }
            set { checkBox.Text = value; }
        }

        public bool SendLogs
        {
            get { return sendLogs; }
        }
    }
}
