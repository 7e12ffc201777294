/*
 * Scrolls a text box to its end by placing an empty selection after the last character and
 * scrolling to the caret; any exception is only logged.
 */
using System;
using System.Windows.Forms;
using lanviTor.Infrastructure;

namespace lanviTor.Windows
{
    public static class TextBoxBaseExtensions
    {
        public static void ScrollToBottom(this TextBoxBase textBoxBase)
        {
            try
            {
                textBoxBase.Select(textBoxBase.Text.Length, 0);
                textBoxBase.ScrollToCaret();
            }
            catch (Exception exception)
            {
                Logger.Warning("ScrollToBottom error", exception);
            }
        }
    }
}
