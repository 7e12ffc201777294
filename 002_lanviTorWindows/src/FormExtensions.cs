/*
 * Extension helpers for WinForms forms that mostly wrap native window calls: saving and restoring
 * window placement, tiling and cascading, dragging a form by its body, printing it to a bitmap and
 * centring it over another form. SetPlacement pairs with GetPlacement. A placement read earlier is
 * restored only when its Length is non-zero and its normal rectangle still overlaps some screen;
 * otherwise the form is put at a fallback point or centred. Several helpers swallow exceptions and
 * return false or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows
{
    public static class FormExtensions
    {
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HTCAPTION = 2;

        /// <summary>
        /// Keeps the saved size and window state but replaces the saved normal location with the
        /// form's current one, so only the size changes.
        /// </summary>
        public static bool SetPlacementSizeOnly(this Form form, WindowPlacement placement, bool allowMaximize = true, bool allowMinimize = false)
        {
            placement.NormalPosition.Location = form.Location;
            return SetPlacement(form, placement, allowMaximize, allowMinimize);
        }

        public static bool SetPlacement(this Form form, WindowPlacement placement, bool allowMaximize = true, bool allowMinimize = false, Point? fallbackLocation = null)
        {
            if (placement.Length == 0)
            {
                SetLocation(form, fallbackLocation);
                return false;
            }

            // Skips restoring when the saved normal rectangle overlaps no screen's working area,
            // e.g. after a monitor was removed, so the window is not placed off-screen.
            if (!Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(placement.NormalPosition)))
            {
                SetLocation(form, fallbackLocation);
                return false;
            }

            try
            {
                // SetWindowPlacement requires Length to equal the structure's size, and clearing
                // Flags discards any flags stored with the placement.
                placement.Length = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WindowPlacement));
                placement.Flags = 0;
                // A saved maximized or minimized state is turned back to normal unless the caller
                // allows it. By default, maximized is kept and minimized is not.
                if (placement.WindowState == FormWindowState.Maximized && !allowMaximize)
                {
                    placement.WindowState = FormWindowState.Normal;
                }
                else if (placement.WindowState == FormWindowState.Minimized && !allowMinimize)
                {
                    placement.WindowState = FormWindowState.Normal;
                }

                return NativeMethods.SetWindowPlacement(form.Handle, ref placement);
            }
            catch
            {
                // ignored
            }

            return false;
        }

        private static void SetLocation(this Form form, Point? location)
        {
            if (form == null)
            {
                return;
            }

            // Only the top-left point is checked against the working areas. Otherwise centring is
            // requested, which applies when the form is first shown.
            if (location.HasValue && Screen.AllScreens.Any(s => s.WorkingArea.Contains(location.Value)))
            {
                form.Location = location.Value;
            }
            else
            {
                form.StartPosition = FormStartPosition.CenterScreen;
            }
        }

        /// <summary>
        /// If the native call throws, the freshly created placement is returned; SetPlacement
        /// treats it as empty while its Length is 0.
        /// </summary>
        public static WindowPlacement GetPlacement(this Form form)
        {
            var result = new WindowPlacement();
            try
            {
                NativeMethods.GetWindowPlacement(form.Handle, out result);
            }
            catch
            {
                // ignored
            }

            return result;
        }

        public static void RestoreAndShow(this Form form)
        {
            if (form == null)
            {
                return;
            }

            form.Show();

            if (form.WindowState == FormWindowState.Minimized)
            {
                form.WindowState = FormWindowState.Normal;
            }

            form.BringToFront();
            form.Activate();
        }

        public static void Tile(IEnumerable<Form> forms, bool horizontal)
        {
            if (forms == null)
            {
                return;
            }

            // Null forms are skipped, and reading Handle creates a window handle that does not
            // exist yet. The zero parent arranges the windows on the desktop, with 1 passed for
            // horizontal and 0 otherwise.
            var handles = forms.Where(form => form != null).Select(form => form.Handle).ToArray();

            NativeMethods.TileWindows(IntPtr.Zero, horizontal ? 1 : 0, IntPtr.Zero, handles.Length, handles);
        }

        public static void Cascade(IEnumerable<Form> forms)
        {
            if (forms == null)
            {
                return;
            }

            var handles = forms.Where(form => form != null).Select(form => form.Handle).ToArray();

            NativeMethods.CascadeWindows(IntPtr.Zero, 4, IntPtr.Zero, handles.Length, handles);
        }

        public static void MoveWithMouse(this Form form)
        {
            if (form == null)
            {
                return;
            }

            // Releasing mouse capture and sending a non-client left-button-down on the caption
            // makes Windows start its own window drag from the current mouse press.
            NativeMethods.ReleaseCapture();
            NativeMethods.SendMessage(form.Handle, WM_NCLBUTTONDOWN, (IntPtr)HTCAPTION, (IntPtr)0);
        }

        public static bool PrintWindow(this Form form, Bitmap bitmap)
        {
            if (form == null)
            {
                return false;
            }

            using (var graphics = Graphics.FromImage(bitmap))
            {
                // The device context is released before the Graphics is disposed; the native
                // result tells whether the window was drawn into the bitmap.
                var hdc = graphics.GetHdc();
                var printed = NativeMethods.PrintWindow(form.Handle, hdc, 0);
                graphics.ReleaseHdc(hdc);
                return printed;
            }
        }

        /// <summary>
        /// Cache of Form's non-public static DefaultIcon, read by reflection on first use.
        /// </summary>
        private static Icon defaultFormIcon;
        public static bool HasDefaultIcon(this Form form)
        {
            // Icon does not overload ==, so this is a reference comparison with the cached default
            // icon instance.
            return form != null && form.Icon == DefaultFormIcon;
        }

        [CanBeNull]
        public static Icon DefaultFormIcon
        {
            get
            {
                if (defaultFormIcon == null)
                {
                    try
                    {
                        defaultFormIcon = (Icon)typeof(Form).GetProperty("DefaultIcon",
                            System.Reflection.BindingFlags.Static |
                            System.Reflection.BindingFlags.NonPublic).GetValue(null, null);
                    }
                    catch
                    {
                        // On failure nothing is cached, so the next access retries the reflection
                        // lookup.
                        return null;
                    }
                }

                return defaultFormIcon;
            }
        }

        public static void AlignFormCenter(this Form form, Form otherForm)
        {
            try
            {
                if (form == null || otherForm == null)
                {
                    return;
                }

                // Centres on the other form, e.g. other Left 100 and Width 800 with this form 400
                // wide gives left 300.
                var left = otherForm.Left + (otherForm.Width - form.Width) / 2;
                var top = otherForm.Top + (otherForm.Height - form.Height) / 2;
                var bounds = Screen.FromControl(otherForm).Bounds;

                // keep the form in the same screen as the target form
                left = Math.Min(bounds.Right - form.Width, Math.Max(bounds.Left, left));
                // Math.Min is applied last, so a form taller than the screen gets its bottom at
                // the screen's bottom and its top above the screen.
                top = Math.Min(bounds.Bottom - form.Height, Math.Max(bounds.Top, top));

                form.Location = new Point(left, top);
            }
            catch
            {
                // just an extension, won't do anything if something goes wrong
            }
        }
    }
}
