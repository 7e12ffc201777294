/*
 * Builds zoom gesture data from a GESTUREINFO: Distance is the gesture's argument value, shifted
 * by the left edge of the containing screen when several monitors exist. Percentage is the
 * relative change from the previous distance, for example 250 after 200 gives 0.25, and is 0 on
 * the gesture's first message.
 */
using System;
using System.Linq;

namespace lanviTor.Windows
{
    public class ZoomEventArgs : GestureEventArgs
    {
        internal ZoomEventArgs(GESTUREINFO gestureInfo, int lastZoomDistance) : base(gestureInfo)
        {
            Distance = (int)gestureInfo.arguments;

            if (System.Windows.Forms.Screen.AllScreens.Length > 1)
            {
                var screen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(screen_ => screen_.Bounds.Contains(Location));

                if (screen != null) { Distance -= screen.Bounds.Left; }
            }

            if (Begin)
            {
                Percentage = 0.0;
                return;
            }

            // The division is in double, so a lastZoomDistance of 0 yields infinity or NaN instead
            // of throwing.
            Percentage = (((double)Distance) / lastZoomDistance) - 1;
        }

        public int Distance { get; private set; }

        public double Percentage { get; private set; }
    }
}
