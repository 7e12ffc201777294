/*
 * Base event data for a gesture. At construction it copies the location and the begin, end and
 * inertia flags from the native gesture info. Handled is the only settable member; setting it
 * tells FsUserControlBase to keep this gesture's position for the next event.
 */
using System;
using System.Drawing;

namespace lanviTor.Windows
{
    public abstract class GestureEventArgs : EventArgs
    {
        internal GestureEventArgs(GESTUREINFO gestureInfo)
        {
            Location = (Point)gestureInfo.location;
            Begin = gestureInfo.Begin;
            End = gestureInfo.End;
            Inertia = gestureInfo.Inertia;
        }
        public Point Location { get; private set; }
        
        public bool Begin { get; private set; }
        public bool End { get; private set; }

        public bool Inertia { get; private set; }
        
        public bool Handled { get; set; }
    }
}
