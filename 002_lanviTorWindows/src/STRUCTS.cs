/*
 * Holds enums and sequentially laid-out structs that mirror Win32 data used with hooks, DWM
 * thumbnails, touch gestures, header, list view and combo box controls. Sequential layout keeps
 * the declared field order, which native code reads by position, so fields must not be reordered.
 * The icon, clear-button and edge enums are plain managed options used elsewhere in the program.
 */
using System;
using System.Runtime.InteropServices;

namespace lanviTor.Windows
{
    public enum CustomMessageBoxIcon
    {
        /// <summary>
        /// None is 0, so a default or uninitialised value of this enum means no icon.
        /// </summary>
        None = 0,
        Success0 = 1,
        Success1 = 2,
        Success2 = 3,
        Wait = 4,
        Question = 5,
        Fail0 = 6,
        Fail1 = 7,
        Error = 8,
        Information = 9
    }

    public enum FsTextBoxClearButtonStyle
    {
        /// <summary>
        /// As the first member it has value 0 and is the default style.
        /// </summary>
        VisibleWithText,
        AlwaysVisible,
        Hidden
    }

    /// <summary>
    /// Values 1 through 7 are the Win32 GID_ gesture identifiers, so a native gesture id can be
    /// cast directly.
    /// </summary>
    internal enum GestureId : uint
    {
        Begin = 1,
        End = 2,
        Zoom = 3,
        Pan = 4,
        Rotate = 5,
        TwoFingerTap = 6,
        PressAndTap = 7
    }

    /// <summary>
    /// Single-bit values so several flags can be set at once and tested with a bitwise and.
    /// </summary>
    [Flags]
    internal enum GestureFlags
    {
        Begin = 1,
        Inertia = 2,
        End = 4
    }

    [Flags]
    internal enum Edge
    {
        /// <summary>
        /// Corners combine two sides, for example TopLeft is 0x01 | 0x04 = 0x05, so testing (edge
        /// &amp; Edge.Left) != 0 is true for Left, TopLeft and BottomLeft.
        /// </summary>
        None = 0,
        Top = 0x01,
        Bottom = 0x02,
        Left = 0x04,
        Right = 0x08,
        TopLeft = Top | Left,
        TopRight = Top | Right,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct KeyboardHookStruct
    {
        public int vkCode;
        public int scanCode;
        public int flags;
        public int time;
        public int dwExtraInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct DWM_THUMBNAIL_PROPERTIES
    {
        /// <summary>
        /// In the Win32 DWM API this mask says which of the following members are to be applied.
        /// </summary>
        public int dwFlags;
        public RECT rcDestination;
        public RECT rcSource;
        public byte opacity;
        public bool fVisible;
        public bool fSourceClientAreaOnly;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GESTURECONFIG
    {
        public int dwID;
        /// <summary>
        /// Bit masks of gesture options to enable (dwWant) and to disable (dwBlock) for the gesture
        /// named by dwID.
        /// </summary>
        public int dwWant;
        public int dwBlock;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct HDITEM
    {
        public Mask mask;
        public int cxy;

        [MarshalAs(UnmanagedType.LPTStr)] 
        public string pszText;
        public IntPtr hbm;
        public int cchTextMax;
        public Format fmt;
        public IntPtr lParam;
        public int iImage;
        public int iOrder;

        // _WIN32_IE >= 0x0300
        public uint type;
        public IntPtr pvFilter;

        // _WIN32_WINDOWS >= 0x0600 || _WIN32_IE >= 0x0500
        public uint state;

        // constants for mask member
        [Flags]
        public enum Mask
        {
            /// <summary>
            /// Setting this bit tells the header control to read or write only the fmt member.
            /// </summary>
            Format = 0x04, // HDI_FORMAT
        }

        // constants for fmt member
        [Flags]
        public enum Format
        {
            /// <summary>
            /// Header format bits that draw the sort arrow on a column.
            /// </summary>
            SortDown = 0x0200, // HDF_SORTDOWN
            SortUp = 0x0400, // HDF_SORTUP
        }
    };

    /// <summary>
    /// CharSet.Auto makes the LPTStr text field marshal with the platform's default character
    /// width.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct LVITEM
    {
        public int mask;
        public int iItem;
        public int iSubItem;
        public int state;
        public int stateMask;

        [MarshalAs(UnmanagedType.LPTStr)] 
        public string pszText;

        public int cchTextMax;
        public int iImage;
        public IntPtr lParam;
        public int iIndent;
        public int iGroupId;
        public int cColumns;
        public IntPtr puColumns;
    };

    internal struct COMBOBOXINFO
    {
        /// <summary>
        /// Win32 expects this to hold the structure's size before the structure is passed in.
        /// </summary>
        public int cbSize;
        public RECT rcItem;
        public RECT rcButton;
        public IntPtr stateButton;
        public IntPtr hwndCombo;
        public IntPtr hwndItem;
        public IntPtr hwndList;
    }
}
