/*
 * Shows a custom modal message box and maps the standard WinForms button, icon and default-button
 * enums onto it. Every public Show overload turns its arguments into an array of buttons, an
 * image, a zero-based default index and an optional sound, then funnels into ShowInternal.
 * ShowInternal picks an owner window when none is given, configures and shows a
 * CustomMessageBoxForm, disposes it and logs the result. The Get… helpers are public, so callers
 * can build the same buttons, images and sounds themselves. Only the overloads taking
 * MessageBoxButtons fall back to an icon-derived sound when no sound is passed.
 */
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using lanviTor.Infrastructure;
using lanviTor.Infrastructure.Annotations;
using lanviTor.Windows.Properties;

namespace lanviTor.Windows
{
    public static class CustomMessageBox
    {
        /// <summary>
        /// With no owner given, the active window is looked up through GetOwner. The result is read
        /// inside the using block, so it is still available after the form is disposed and then
        /// logged together with the text, caption and title.
        /// </summary>
        private static DialogResult ShowInternal(string text, string caption, string title, Button[] buttons, Image icon, int defaultButtonIndex, SystemSound sound, Control customRow, IWin32Window owner)
        {
            if (owner == null)
            {
                owner = GetOwner();
            }

            DialogResult result;
            using (var form = new CustomMessageBoxForm
                              {
                                  MessageText = text,
                                  Caption = caption,
                                  Title = title,
                                  Image = icon
                              })
            {
                // Buttons, sound and the custom row are all set before ShowDialog, which blocks
                // until the form closes.
                form.SetButtons(buttons, defaultButtonIndex);
                form.Sound = sound;
                form.SetCustomRow(customRow);
                result = form.ShowDialog(owner);
            }

            Logger.Info("CustomMessageBox: {0}|{1}|{2}|{3}", text, caption, title, result);
            return result;
        }

        public static DialogResult Show(string text, string caption = "", string title = null, Button[] buttons = null, Image icon = null, int defaultButtonIndex = 0, SystemSound sound = null, Control customRow = null, IWin32Window owner = null)
        {
            return ShowInternal(text, caption, title, buttons, icon, defaultButtonIndex, sound, customRow, owner);
        }

        /// <summary>
        /// Unlike the overloads taking MessageBoxButtons, this one passes sound through unchanged,
        /// so a CustomMessageBoxIcon alone plays no derived sound here.
        /// </summary>
        public static DialogResult Show(string text, string caption, string title, Button[] buttons = null, CustomMessageBoxIcon icon = CustomMessageBoxIcon.None, int defaultButtonIndex = 0, SystemSound sound = null, Control customRow = null, IWin32Window owner = null)
        {
            return ShowInternal(text, caption, title, buttons, GetImageFromIconEnum(icon), defaultButtonIndex, sound, customRow, owner);
        }

        /// <summary>
        /// Resolves to the Button[]/Image overload; no sound is derived, because only an Image is
        /// known here.
        /// </summary>
        public static DialogResult Show(string text, string caption, string title, MessageBoxButtons buttons, Image icon, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, SystemSound sound = null, Control customRow = null, IWin32Window owner = null)
        {
            return Show(text, caption, title, GetButtonsFromButtonsEnum(buttons), icon, GetDefaultButtonIndexFromDefaultButtonEnum(defaultButton), sound, customRow, owner);
        }

        public static DialogResult Show(string text, string caption, string title, MessageBoxButtons buttons, CustomMessageBoxIcon icon = CustomMessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, SystemSound sound = null, Control customRow = null, IWin32Window owner = null)
        {
            // An explicit sound wins; otherwise the icon picks one, e.g. Error yields
            // SystemSounds.Hand and None yields null.
            return Show(text, caption, title, GetButtonsFromButtonsEnum(buttons), GetImageFromIconEnum(icon), GetDefaultButtonIndexFromDefaultButtonEnum(defaultButton), sound ?? GetSoundFromIconEnum(icon), customRow, owner);
        }

        public static DialogResult Show(string text, string caption, string title, MessageBoxButtons buttons, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, SystemSound sound = null, Control customRow = null, IWin32Window owner = null)
        {
            return Show(text, caption, title, GetButtonsFromButtonsEnum(buttons), GetImageFromIconEnum(icon), GetDefaultButtonIndexFromDefaultButtonEnum(defaultButton), sound ?? GetSoundFromIconEnum(icon), customRow, owner);
        }

        /// <summary>
        /// Button captions are the enum names, so YesNoCancel gives buttons labelled Yes, No and
        /// Cancel in that order, each carrying its own DialogResult.
        /// </summary>
        public static Button[] GetButtonsFromButtonsEnum(MessageBoxButtons messageBoxButtons)
        {
            DialogResult[] dialogResults;
            switch (messageBoxButtons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    dialogResults = new[] {DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore};
                    break;
                case MessageBoxButtons.OK:
                    dialogResults = new[] {DialogResult.OK};
                    break;
                case MessageBoxButtons.OKCancel:
                    dialogResults = new[] {DialogResult.OK, DialogResult.Cancel};
                    break;
                case MessageBoxButtons.RetryCancel:
                    dialogResults = new[] {DialogResult.Retry, DialogResult.Cancel};
                    break;
                case MessageBoxButtons.YesNo:
                    dialogResults = new[] {DialogResult.Yes, DialogResult.No};
                    break;
                case MessageBoxButtons.YesNoCancel:
                    dialogResults = new[] {DialogResult.Yes, DialogResult.No, DialogResult.Cancel};
                    break;

                // Any value not listed above falls back to a single OK button.
                default:
                    dialogResults = new[] { DialogResult.OK };
                    break;
            }

            return dialogResults.Select(r => new Button { Text = r.ToString(), DialogResult = r }).ToArray();
        }

        /// <summary>
        /// Information, Warning and Error share values with Asterisk, Exclamation and Hand, so they
        /// also match these cases; None yields null, meaning no sound.
        /// </summary>
        public static SystemSound GetSoundFromIconEnum(MessageBoxIcon messageBoxIcon)
        {
            switch (messageBoxIcon)
            {
                case MessageBoxIcon.Asterisk:
                    return SystemSounds.Asterisk;

                case MessageBoxIcon.Exclamation:
                    return SystemSounds.Exclamation;

                case MessageBoxIcon.Hand:
                    return SystemSounds.Hand;

                case MessageBoxIcon.Question:
                    return SystemSounds.Question;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Fail0, Fail1 and Error all play the Hand sound; every other value, including None,
        /// yields null.
        /// </summary>
        public static SystemSound GetSoundFromIconEnum(CustomMessageBoxIcon messageBoxIcon)
        {
            switch (messageBoxIcon)
            {
                case CustomMessageBoxIcon.Question:
                    return SystemSounds.Question;

                case CustomMessageBoxIcon.Fail0:
                case CustomMessageBoxIcon.Fail1:
                case CustomMessageBoxIcon.Error:
                    return SystemSounds.Hand;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Aliased values reach the same cases, e.g. Asterisk shows the Information icon and Hand
        /// shows the Error icon. Each call creates a new bitmap from the system icon.
        /// </summary>
        public static Image GetImageFromIconEnum(MessageBoxIcon messageBoxIcon)
        {
            Icon icon;
            switch (messageBoxIcon)
            {
                case MessageBoxIcon.Information:
                    icon = SystemIcons.Information;
                    break;

                case MessageBoxIcon.Warning:
                    icon = SystemIcons.Warning;
                    break;

                case MessageBoxIcon.Question:
                    icon = SystemIcons.Question;
                    break;

                case MessageBoxIcon.Error:
                    icon = SystemIcons.Error;
                    break;

                default:
                    return null;
            }

            return icon.ToBitmap();
        }

        /// <summary>
        /// Loads a bitmap resource named after the lower-cased enum value plus "_128", e.g. Error
        /// looks up "error_128".
        /// </summary>
        public static Image GetImageFromIconEnum(CustomMessageBoxIcon customMessageBoxIcon)
        {
            if (customMessageBoxIcon == CustomMessageBoxIcon.None)
            {
                return null;
            }

            try
            {
                var name = customMessageBoxIcon.ToString().ToLowerInvariant();
                return (Bitmap)Resources.ResourceManager.GetObject(name + "_128", Resources.Culture);
            }
            catch
            {
                // A resource of another type fails the cast and lands here, so the box simply
                // shows no image.
                return null;
            }
        }

        /// <summary>
        /// MessageBoxDefaultButton values step by 256 (Button1 0, Button2 256, Button3 512), so
        /// dividing by 256 yields the indexes 0, 1 and 2.
        /// </summary>
        public static int GetDefaultButtonIndexFromDefaultButtonEnum(MessageBoxDefaultButton defaultButton)
        {
            return (int)defaultButton / 256;
        }

        /// <summary>
        /// Control.FromHandle returns null when the active window is not a WinForms control of this
        /// process. Any exception from the native call also yields null, so the dialog is shown
        /// with a null owner.
        /// </summary>
        private static IWin32Window GetOwner()
        {
            try
            {
                var handle = NativeMethods.GetActiveWindow();
                return Control.FromHandle(handle);
            }
            catch
            {
                return null;
            }
        }
    }
}
