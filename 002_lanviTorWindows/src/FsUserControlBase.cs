/*
 * User control that turns Windows touch gesture messages into Pan and Zoom events. The constructor
 * registers for gesture messages. WndProc reads each WM_GESTURE, builds event args that carry the
 * last pan location or zoom distance, and raises the matching event. Those stored values change
 * only when a handler sets Handled, so each offset is measured from the last accepted position.
 */
using lanviTor.Infrastructure;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    public class FsUserControlBase : UserControl
    {
        public FsUserControlBase()
        {
            // Reading Handle inside SetGestureConfig creates the window handle here, during
            // construction.
            SetGestureConfig();
        }

        public event EventHandler<PanEventArgs> Pan;
        public event EventHandler<ZoomEventArgs> Zoom;

        private int lastZoomDistance;
        private Point lastPanLocation;

        public bool EnableTouch { get; set; }

        /// <summary>
        /// False when gesture registration failed or threw; gestures are then never raised,
        /// whatever EnableTouch says.
        /// </summary>
        private bool touchSet;

        protected override void WndProc(ref Message m)
        {
            var handled = false;
            GESTUREINFO gestureInfo;
            switch (m.Msg)
            {
                case NativeMethods.WM_GESTURE:
                    if (EnableTouch && touchSet && GetGestureInfo(m, out gestureInfo))
                    {
                        switch (gestureInfo.GestureId)
                        {
                            case GestureId.Zoom:
                                OnZoom(gestureInfo);
                                handled = true;
                                break;
                        
                            case GestureId.Pan:
                                OnPan(gestureInfo);
                                handled = true;
                                break;
                        }

                        // A pan or zoom that was raised closes its gesture handle and skips the
                        // base WndProc; any other gesture id falls through to the base.
                        if (handled)
                        {
                            NativeMethods.CloseGestureInfoHandle(m.LParam);
                            return;
                        }
                    }
                    break;
            }

            base.WndProc(ref m);
        }

        protected virtual void OnZoom(ZoomEventArgs e)
        {
            Zoom.Raise(this, e);
        }

        protected virtual void OnPan(PanEventArgs e)
        {
            Pan.Raise(this, e);
        }

        private void SetGestureConfig()
        {
            try
            {
                var gestureSettings = new GESTURECONFIG { dwID = 0, dwBlock = 0, dwWant = 1 };
                touchSet = NativeMethods.SetGestureConfig(Handle, 0, 1, ref gestureSettings, Marshal.SizeOf(gestureSettings));
            } catch {
                // Any exception from registration just leaves touch turned off.
                touchSet = false;
            }
        }

        private void OnPan(GESTUREINFO gestureInfo)
        {
            var args = new PanEventArgs(gestureInfo, lastPanLocation);

            OnPan(args);
            // An unhandled pan leaves the stored location as it was, so the next offset is still
            // measured from the last handled point.
            if (args.Handled) { lastPanLocation = args.Location; }
        }

        private void OnZoom(GESTUREINFO gestureInfo)
        {
            var args = new ZoomEventArgs(gestureInfo, lastZoomDistance);

            OnZoom(args);                        
            if (args.Handled) { lastZoomDistance = args.Distance; }
        }

        private static bool GetGestureInfo(Message m, out GESTUREINFO gestureInfo)
        {
            gestureInfo = new GESTUREINFO();
            // GetGestureInfo expects the size field to be filled in before the call.
            gestureInfo.size = Marshal.SizeOf(gestureInfo);
            return NativeMethods.GetGestureInfo(m.LParam, ref gestureInfo);
        }
    }
}
