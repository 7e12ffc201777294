/*
 * Extension methods for TabControl: adding pages from any sequence, and sending TCM_SETMINTABWIDTH
 * to the native tab control to set a minimum tab width.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    public static class TabControlExtensions
    {
        private const int TCM_SETMINTABWIDTH = 0x1331;

        public static void AddRange(this TabControl.TabPageCollection collection,
            System.Collections.Generic.IEnumerable<TabPage> pages)
        {
            // A null collection is ignored silently, while a null page sequence throws.
            if (collection == null) { return; }
            if (pages == null) { throw new ArgumentNullException("pages"); }

            // ToArray materialises the sequence so the built-in array overload runs rather than
            // this extension again.
            collection.AddRange(pages.ToArray());
        }

        public static void SetMinimumTabPageWidth(this TabControl tabControl, int minimumTabPageWidth)
        {
            // Reading Handle creates the native window if it does not exist yet; the width travels
            // in lParam.
            NativeMethods.SendMessage(tabControl.Handle, TCM_SETMINTABWIDTH, IntPtr.Zero, new IntPtr(minimumTabPageWidth));
        }
    }
}
