/*
 * Answers whether a window shows scroll bars by reading its style word through GetWindowLong with
 * GWL_STYLE and testing the WS_HSCROLL and WS_VSCROLL bits. The size helpers build on those
 * checks, returning the system scroll bar dimension when the bar is shown and 0 otherwise.
 */
using System.Windows.Forms;

namespace lanviTor.Windows
{
    public static class WindowExtensions
    {
        private const int GWL_STYLE = -16;
        private const int WS_HSCROLL = 0x00100000;
        private const int WS_VSCROLL = 0x00200000;

        public static bool IsHorizontalScrollBarVisible(this IWin32Window win32Window)
        {
            var windowStyle = NativeMethods.GetWindowLong(win32Window.Handle, GWL_STYLE);

            // For example a style of 0x00300000 has both scroll bits set, so both checks return
            // true.
            return (windowStyle & WS_HSCROLL) != 0;
        }

        public static bool IsVerticalScrollBarVisible(this IWin32Window win32Window)
        {
            var windowStyle = NativeMethods.GetWindowLong(win32Window.Handle, GWL_STYLE);

            return (windowStyle & WS_VSCROLL) != 0;
        }

        public static int GetVisibleHorizontalScrollBarHeight(this IWin32Window win32Window)
        {
            // Lets callers subtract the result from layout sizes without checking visibility
            // first.
            if (!win32Window.IsHorizontalScrollBarVisible()) { return 0; }
            return SystemInformation.HorizontalScrollBarHeight;
        }

        public static int GetVisibleVerticalScrollBarWidth(this IWin32Window win32Window)
        {
            if (!win32Window.IsVerticalScrollBarVisible()) { return 0; }
            return SystemInformation.VerticalScrollBarWidth;
        }
    }
}
