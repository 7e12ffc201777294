/*
 * Pan event data whose PanOffset is the current location minus the previous pan point.
 */
using System.Drawing;

namespace lanviTor.Windows
{
    public class PanEventArgs : GestureEventArgs
    {
        internal PanEventArgs(GESTUREINFO gestureInfo, Point lastPanPoint) : base(gestureInfo)
        {
            // At the start of a gesture the previous point is replaced by the gesture's own
            // location, so an older gesture never affects the offset; later, previous (10,10) and
            // location (15,12) give (5,2).
            if (Begin)
                lastPanPoint = new Point(gestureInfo.location.x, gestureInfo.location.y);            

            PanOffset = new Point(Location.X - lastPanPoint.X, Location.Y - lastPanPoint.Y);
        }
        
        public Point PanOffset { get; private set; }
    }
}
