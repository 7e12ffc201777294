using System;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    /// <summary>
    /// A message box customized for the error-handling scenario:
    /// offers the option to enable sending relevant log data to developer, and has some other UI changes. Includes support for
    /// .NET-style button/icon enumerations (for drop-in compatibility with MessageBox.Show() calls.)
    /// </summary>
    public static class ErrorHandlingMessageBox
    {
        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="text">The message box text.</param>
        /// <param name="caption">The message box caption. This is the larger header text seen in the box, use to give a large, one-line to your users about what the error is about.</param>
        /// <param name="title">The message box title, as seen in the title bar of the window.</param>
        /// <param name="sendLogs">Receives whether the uses chose to send logs to the developer with their bug report.</param>
        /// <param name="sendLogsText">The option indicating whether to send logs was sent. If not passed, default text will be used.</param>
        /// <param name="buttons">An array of System.Windows.Forms.Button objects.</param>
        /// <param name="icon">The message box icon.</param>
        /// <param name="defaultButtonIndex">Index of the default button in the buttons array, starting at 0.</param>
        /// <param name="sound">An optional system sound that will be played when the box shows.</param>
        public static DialogResult Show(string text, string caption, string title, out bool sendLogs, string sendLogsText = null, Button[] buttons = null, System.Drawing.Image icon = null, int defaultButtonIndex = 0, System.Media.SystemSound sound = null)
        {
            // The panel is handed to CustomMessageBox as an extra control, and the same instance
            // is read back once the dialog closes, so it must not be replaced in between.
            var control = new ErrorHandlingMessageBoxPanel();
            // A null text keeps the panel's own default wording. Only a supplied string overrides
            // it.
            if (sendLogsText != null)
                control.SendLogsText = sendLogsText;
            var result = CustomMessageBox.Show(text, caption, title, buttons, icon, defaultButtonIndex, sound, control, null);
            // This is read after Show returns, so it reports the option's state when the box was
            // dismissed.
            sendLogs = control.SendLogs;
            return result;
        }

        /// <summary>
        /// This overload takes a ready image. Unlike the enum-icon overloads, it derives no sound
        /// from the icon, so no sound plays unless one is passed.
        /// </summary>
        public static DialogResult Show(string text, string caption, string title, out bool sendLogs, string sendLogsText, MessageBoxButtons buttons, System.Drawing.Image icon = null, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, System.Media.SystemSound sound = null)
        {
            return Show(text, caption, title, out sendLogs, sendLogsText, CustomMessageBox.GetButtonsFromButtonsEnum(buttons),
                        icon, CustomMessageBox.GetDefaultButtonIndexFromDefaultButtonEnum(defaultButton), sound);
        }

        /// <summary>
        /// When no sound is given, it follows the icon, so the default Error icon also brings its
        /// matching system sound.
        /// </summary>
        public static DialogResult Show(string text, string caption, string title, out bool sendLogs, string sendLogsText, MessageBoxButtons buttons, CustomMessageBoxIcon icon = CustomMessageBoxIcon.Error, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, System.Media.SystemSound sound = null)
        {
            return Show(text, caption, title, out sendLogs, sendLogsText, CustomMessageBox.GetButtonsFromButtonsEnum(buttons),
                        CustomMessageBox.GetImageFromIconEnum(icon), CustomMessageBox.GetDefaultButtonIndexFromDefaultButtonEnum(defaultButton), sound ?? CustomMessageBox.GetSoundFromIconEnum(icon));
        }

        /// <summary>
        /// This mirrors the CustomMessageBoxIcon overload for the standard MessageBoxIcon values.
        /// An explicit sound still wins over the icon-derived one.
        /// </summary>
        public static DialogResult Show(string text, string caption, string title, out bool sendLogs, string sendLogsText, MessageBoxButtons buttons, MessageBoxIcon icon = MessageBoxIcon.Error, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, System.Media.SystemSound sound = null)
        {
            return Show(text, caption, title, out sendLogs, sendLogsText, CustomMessageBox.GetButtonsFromButtonsEnum(buttons),
                        CustomMessageBox.GetImageFromIconEnum(icon), CustomMessageBox.GetDefaultButtonIndexFromDefaultButtonEnum(defaultButton), sound ?? CustomMessageBox.GetSoundFromIconEnum(icon));
        }
    }
}
