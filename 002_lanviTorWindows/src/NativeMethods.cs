/*
 * Declares the user32 functions, message constants and interop structures used for list view
 * headers and items, combo boxes, window placement, tiling, mouse capture, window printing and
 * touch gestures. The structs use sequential layout so their fields line up with the native ones
 * and can be passed by reference to SendMessage, GetWindowPlacement and the gesture functions.
 * Helper members turn their raw fields into Point, Rectangle, FormWindowState and flag checks.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    /// <summary>
    /// The user32 entry points this assembly calls. Off Windows they reach the stubs/win32
    /// stand-in, which does nothing and reports failure.
    /// </summary>
    internal static class NativeMethods
    {
        private const string USER32_DLL = "user32.dll";

        public const int WM_GESTURE = 0x119;

        /// <summary>
        /// The overloads differ only in how wParam and lParam are marshalled: raw pointers, a
        /// Unicode string, a StringBuilder buffer, or a header item passed by reference.
        /// </summary>
        [DllImport(USER32_DLL)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport(USER32_DLL, CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, string lParam);

        /// <summary>
        /// The StringBuilder is passed as a writable buffer, so its capacity must be large enough
        /// for whatever the message writes into it.
        /// </summary>
        [DllImport(USER32_DLL, CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, StringBuilder wParam, int lParam);

        /// <summary>
        /// HDITEM goes by reference, so HDM_GETITEM can fill it and HDM_SETITEM can read it.
        /// </summary>
        [DllImport(USER32_DLL)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref HDITEM lParam);

        /// <summary>
        /// The wide entry point, matching LVITEM's Unicode text.
        /// </summary>
        [DllImport(USER32_DLL, EntryPoint = "SendMessageW", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern IntPtr SendMessageLVItem(IntPtr hWnd, int msg, int wParam, ref LVITEM lvi);

        [DllImport(USER32_DLL)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetComboBoxInfo(IntPtr hWnd, ref COMBOBOXINFO pcbi);

        [DllImport(USER32_DLL)]
        public static extern IntPtr GetActiveWindow();

        [DllImport(USER32_DLL)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport(USER32_DLL)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPlacement(IntPtr hWnd, ref WindowPlacement lpwndpl);

        /// <summary>
        /// The out parameter lets the native side fill the whole struct; the bool result is false
        /// when the call fails.
        /// </summary>
        [DllImport(USER32_DLL)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowPlacement(IntPtr hWnd, out WindowPlacement lpwndpl);

        [DllImport(USER32_DLL)]
        public static extern ushort TileWindows(IntPtr hwndParent, int wHow, IntPtr lpRect, int cKids, IntPtr[] lpKids);

        [DllImport(USER32_DLL)]
        public static extern ushort CascadeWindows(IntPtr hwndParent, int wHow, IntPtr lpRect, int cKids, IntPtr[] lpKids);

        [DllImport(USER32_DLL)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ReleaseCapture();

        [DllImport(USER32_DLL)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PrintWindow(IntPtr hwnd, IntPtr hdcBlt, uint nFlags);

        [DllImport(USER32_DLL)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetGestureConfig(IntPtr hwnd, int dwReserved, int cIDs, ref GESTURECONFIG pGestureConfig, int cbSize);

        /// <summary>
        /// The handle comes from a WM_GESTURE message; after the info has been read, it is released
        /// with CloseGestureInfoHandle.
        /// </summary>
        [DllImport(USER32_DLL)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetGestureInfo(IntPtr hGestureInfo, ref GESTUREINFO pGestureInfo);

        [DllImport(USER32_DLL)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseGestureInfoHandle(IntPtr hGestureInfo);
    }

    /// <summary>
    /// List view and header messages and states.
    /// </summary>
    internal static class Const
    {
        public const int LVM_GETHEADER = 0x101F;
        public const int LVM_SETITEMSTATE = 0x102B;
        /// <summary>
        /// A state bit that is sent with LVM_SETITEMSTATE.
        /// </summary>
        public const int LVIS_SELECTED = 0x0002;
        // The ANSI header messages, matching HDITEM's ANSI text.
        public const int HDM_GETITEM = 0x1203;
        public const int HDM_SETITEM = 0x1204;
    }

    /// <summary>
    /// Stores edges rather than a size, so Width and Height are always derived as Right minus Left
    /// and Bottom minus Top.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        /// <summary>
        /// Moving keeps the size.
        /// </summary>
        public Point Location
        {
            get { return new Point(Left, Top); }
            // Right and Bottom shift by the same offset before Left and Top change. For example,
            // {10,20,110,70} moved to (0,0) gives Right 110+(0-10)=100 and Bottom 70+(0-20)=50, so
            // the result is {0,0,100,50}.
            set
            {
                Right += value.X - Left;
                Bottom += value.Y - Top;
                Left = value.X;
                Top = value.Y;
            }
        }

        /// <summary>
        /// FromLTRB keeps the edges as they are, so the Rectangle has the same position and size.
        /// </summary>
        public static implicit operator Rectangle(RECT rect)
        {
            return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }
    }

    /// <summary>
    /// Two 16-bit coordinates, the packed form used by the gesture location; the cast widens each
    /// to int, so negative values are kept.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct POINTS
    {
        public short x;
        public short y;

        public static explicit operator Point(POINTS points)
        {
            return new Point(points.x, points.y);
        }
    }

    /// <summary>
    /// The native gesture information, field by field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct GESTUREINFO
    {
        public int size;
        public int flags;
        public int id;
        public IntPtr hwndTarget;
        public POINTS location;
        public int instanceId;
        public int sequenceId;
        /// <summary>
        /// A 64-bit field whose meaning depends on the gesture id.
        /// </summary>
        public ulong arguments;
        public int extraArgs;

        /// <summary>
        /// The id is cast without any check, so an unknown id becomes an unnamed enum value rather
        /// than an error.
        /// </summary>
        public GestureId GestureId
        {
            get { return (GestureId)id; }
        }

        /// <summary>
        /// Begin, End and Inertia each test their own GestureFlags bit, independently of the other
        /// two.
        /// </summary>
        public bool Begin
        {
            get { return ((GestureFlags)flags & GestureFlags.Begin) != 0; }
        }

        public bool End
        {
            get { return ((GestureFlags)flags & GestureFlags.End) != 0; }
        }

        public bool Inertia
        {
            get { return ((GestureFlags)flags & GestureFlags.Inertia) != 0; }
        }
    }

    /// <summary>
    /// A window's placement as Windows stores it; the show command reads as a FormWindowState.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WindowPlacement
    {
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;

        public int Length;
        public int Flags;
        public int ShowCmd;
        public Point MinPosition;
        public Point MaxPosition;
        public RECT NormalPosition;

        /// <summary>
        /// Only the minimized and maximized commands map to their own states; any other ShowCmd,
        /// zero included, reads as Normal.
        /// </summary>
        public FormWindowState WindowState
        {
            get
            {
                switch (ShowCmd)
                {
                    case SW_SHOWMINIMIZED:
                        return FormWindowState.Minimized;
                    case SW_SHOWMAXIMIZED:
                        return FormWindowState.Maximized;
                    default:
                        return FormWindowState.Normal;
                }
            }
            // Normal and any other value store SW_SHOWNORMAL, so reading WindowState after setting
            // a state returns that same state.
            set
            {
                switch (value)
                {
                    case FormWindowState.Minimized:
                        ShowCmd = SW_SHOWMINIMIZED;
                        break;
                    case FormWindowState.Maximized:
                        ShowCmd = SW_SHOWMAXIMIZED;
                        break;
                    default:
                        ShowCmd = SW_SHOWNORMAL;
                        break;
                }
            }
        }
    }
}
