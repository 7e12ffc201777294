/*
 * Lets an IResizableDraggable control be moved and resized with the left mouse button by hooking
 * its mouse events and keeping per-control state in a static dictionary. SetResizableDraggable
 * registers, updates or removes a control. Moves with no operation running track which edge the
 * cursor is near and show a matching cursor. A press starts a resize on an edge or a drag inside
 * the control, later moves change the bounds, and release or disposal ends it. The handlers find
 * their state through GetControlData and do nothing for controls that are not registered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using lanviTor.Infrastructure.Annotations;
using lanviTor.Windows;

namespace lanviTor.Infrastructure
{
    public static class ResizableDraggableExtensions
    {
        /// <summary>
        /// Width in pixels of the zone along each side that counts as an edge; with a width of 100,
        /// X values 0 to 4 hit the left edge and 96 to 100 the right edge.
        /// </summary>
        private const int MIN_EDGE_DIFFERENCE = 4;

        /// <summary>
        /// The first call with either option on creates the state and subscribes the five handlers;
        /// later calls only overwrite the three options, and turning both off unsubscribes and
        /// forgets the control. A call with both off for an unregistered control does nothing.
        /// </summary>
        public static void SetResizableDraggable(this IResizableDraggable control
            , bool resizable = true, bool draggable = true, bool stayInParentsBounds = true)
        {
            var controlData = GetControlData(control);
            if (controlData == null)
            {
                if (!resizable && !draggable)
                {
                    return;
                }
                controlData = new ControlData
                {
                    DraggingEnabled = draggable,
                    ResizingEnabled = resizable,
                    StayInParentsBounds = stayInParentsBounds
                };
                controls.Add(control, controlData);

                control.MouseDown += control_MouseDown;
                control.MouseUp += control_MouseUp;
                control.MouseMove += control_MouseMove;
                control.MouseLeave += control_MouseLeave;
                // Disposal unregisters the control, so the static dictionary does not go on
                // holding it.
                control.Disposed += control_Disposed;
                return;
            }

            if (!resizable && !draggable)
            {
                RemoveControl(control);
                return;
            }

            controlData.DraggingEnabled = draggable;
            controlData.ResizingEnabled = resizable;
            controlData.StayInParentsBounds = stayInParentsBounds;
        }

        /// <summary>
        /// Returns null when the control was never registered or has been removed.
        /// </summary>
        [CanBeNull]
        private static ControlData GetControlData(IResizableDraggable control)
        {
            ControlData controlData;
            controls.TryGetValue(control, out controlData);
            return controlData;
        }

        /// <summary>
        /// A left press on an edge starts a resize when resizing is on; otherwise a press inside
        /// the client area starts a drag. A further press while either operation is active is
        /// ignored.
        /// </summary>
        private static void control_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            var control = (IResizableDraggable)sender;
            var controlData = GetControlData(control);
            if (controlData == null)
            {
                return;
            }

            if (controlData.Dragging || controlData.Resizing)
            {
                return;
            }

            if (controlData.ResizingEnabled && controlData.MouseEdge != Edge.None)
            {
                controlData.Resizing = true;
                controlData.CurrentControlStartSize = control.Size;
            }
            else if (controlData.DraggingEnabled
                && new Rectangle(Point.Empty, control.Size).Contains(e.Location))
            {
                // Keeps the cursor shown before the drag so that mouse-up can restore it.
                controlData.DefaultCursor = control.Cursor;
                controlData.Dragging = true;
                control.Cursor = controlData.GetCursor();
            }
            // The start point and mouse capture are set in both cases; capture keeps move and up
            // events coming to this control even when the cursor leaves it.
            controlData.CursorStartPoint = e.Location;
            control.Capture = true;
        }

        /// <summary>
        /// With no operation running it only tracks the edge under the cursor; during a drag or
        /// resize it turns the cursor's offset from CursorStartPoint into new bounds for the
        /// control.
        /// </summary>
        private static void control_MouseMove(object sender, MouseEventArgs e)
        {
            var control = (IResizableDraggable)sender;
            var controlData = GetControlData(control);
            if (controlData == null)
            {
                return;
            }

            if (!controlData.Resizing && !controlData.Dragging)
            {
                UpdateMouseEdgeProperties(control, e.Location);
                // Without resizing neither the edge nor the default cursor is tracked, so the
                // cursor is left as it is.
                if (controlData.ResizingEnabled)
                    control.Cursor = controlData.GetCursor();
                return;
            }

            // The flag flips on each call, so during a drag or resize only every second move event
            // reaches the bounds update.
            controlData.MoveIsInterNal = !controlData.MoveIsInterNal;
            if (controlData.MoveIsInterNal)
            {
                return;
            }

            // Offsets are measured in the control's client coordinates, relative to the press
            // point.
            var xDiff = e.X - controlData.CursorStartPoint.X;
            var yDiff = e.Y - controlData.CursorStartPoint.Y;

            var controlSize = control.Size;
            var left = control.Location.X;
            var right = control.Location.X + controlSize.Width;
            var top = control.Location.Y;
            var bottom = control.Location.Y + controlSize.Height;

            var controlOldWidth = controlSize.Width;
            var controlOldHeight = controlSize.Height;

            if (controlData.Resizing)
            {
                // A resize with no recorded edge cannot pick a side, so it is ended as if the
                // button had been released.
                if (controlData.MouseEdge == Edge.None)
                {
                    control_MouseUp(control, e);
                    return;
                }

                var isMaxSizeDefined = control.MaximumSize != Size.Empty;
                var stayInParentsBounds = controlData.StayInParentsBounds;

                // Left and right are exclusive, as are top and bottom; a combined edge changes one
                // horizontal and one vertical side.
                if (controlData.IsMouseAtEdge(Edge.Left))
                {
                    // Moving the left side also shifts the client origin, so xDiff works as the
                    // step since the last handled event. The clamps keep the width at least
                    // MinimumSize.Width, at most MaximumSize.Width when a maximum is set, and left
                    // at 0 or more; for example, right 200 with a minimum width of 50 caps left at
                    // 150.
                    left += xDiff;
                    left = Math.Min(left, right - control.MinimumSize.Width);
                    if (isMaxSizeDefined)
                    {
                        left = Math.Max(left, right - control.MaximumSize.Width);
                    }

                    if (stayInParentsBounds)
                    {
                        left = Math.Max(left, 0);
                    }
                }
                else if (controlData.IsMouseAtEdge(Edge.Right))
                {
                    // Here the client origin stays put, so xDiff is the total offset since the
                    // press; adding the start width less the current width makes the new width
                    // equal the start width plus that offset. For example, start width 100, press
                    // at X 98 and cursor now at X 120 give a width of 122.
                    right += xDiff + controlData.CurrentControlStartSize.Width - controlOldWidth;
                    right = Math.Max(right, control.MinimumSize.Width + left);
                    if (isMaxSizeDefined)
                    {
                        right = Math.Min(right, control.MaximumSize.Width + left);
                    }

                    if (stayInParentsBounds)
                    {
                        // When no parent size is known, the right side is not limited.
                        var parentSize = control.GetParentSize();
                        if (parentSize.HasValue)
                        {
                            right = Math.Min(right, parentSize.Value.Width);
                        }
                    }
                }

                if (controlData.IsMouseAtEdge(Edge.Top))
                {
                    // Same rule as the left side, using heights and the vertical step.
                    top += yDiff;
                    top = Math.Min(top, bottom - control.MinimumSize.Height);
                    if (isMaxSizeDefined)
                    {
                        top = Math.Max(top, bottom - control.MaximumSize.Height);
                    }

                    if (stayInParentsBounds)
                    {
                        top = Math.Max(top, 0);
                    }
                }
                else if (controlData.IsMouseAtEdge(Edge.Bottom))
                {
                    // Same rule as the right side: the start height plus the total vertical
                    // offset, so start 80, press at Y 78 and cursor at Y 90 give a height of 92.
                    bottom += yDiff + controlData.CurrentControlStartSize.Height - controlOldHeight;
                    bottom = Math.Max(bottom, control.MinimumSize.Height + top);
                    if (isMaxSizeDefined)
                    {
                        bottom = Math.Min(bottom, control.MaximumSize.Height + top);
                    }

                    if (stayInParentsBounds)
                    {
                        var parentSize = control.GetParentSize();
                        if (parentSize.HasValue)
                        {
                            bottom = Math.Min(bottom, parentSize.Value.Height);
                        }
                    }
                }
                // Width and height come from the clamped sides, so a clamp on one side leaves the
                // opposite side where it was.
                control.SetBounds(left, top, right - left, bottom - top);
            }
            else if (controlData.Dragging)
            {
                // A drag keeps the size and moves the control by the offset. When it must stay in
                // its parent and the parent size is known, each axis is pushed back so the control
                // starts at 0 or later and ends at or before the parent's width or height.
                left += xDiff;
                top += yDiff;
                if (controlData.StayInParentsBounds)
                {
                    var parentSize = control.GetParentSize();
                    if (parentSize.HasValue)
                    {
                        if (left < 0)
                        {
                            left = 0;
                        }
                        else if (left + controlOldWidth > parentSize.Value.Width)
                        {
                            left = parentSize.Value.Width - controlOldWidth;
                        }

                        if (top < 0)
                        {
                            top = 0;
                        }
                        else if (top + controlOldHeight > parentSize.Value.Height)
                        {
                            top = parentSize.Value.Height - controlOldHeight;
                        }
                    }
                }
                control.SetBounds(left, top, controlOldWidth, controlOldHeight);
            }
        }

        /// <summary>
        /// Only the resize flag is cleared; a drag continues until mouse-up.
        /// </summary>
        private static void control_MouseLeave(object sender, EventArgs e)
        {
            var control = (IResizableDraggable)sender;
            var controlData = GetControlData(control);
            if (controlData == null)
            {
                return;
            }

            controlData.Resizing = false;
        }

        /// <summary>
        /// Ends any drag or resize, releases capture and restores the cursor that was saved before
        /// the edge or drag cursor appeared.
        /// </summary>
        private static void control_MouseUp(object sender, MouseEventArgs e)
        {
            var control = (IResizableDraggable)sender;

            var controlData = GetControlData(control);
            if (controlData == null)
            {
                return;
            }

            controlData.Resizing = false;
            controlData.Dragging = false;
            control.Capture = false;
            control.Cursor = controlData.DefaultCursor;
        }

        private static void control_Disposed(object sender, EventArgs e)
        {
            // The sender is cast with as, so a sender of another type gives null, which
            // RemoveControl ignores.
            RemoveControl(sender as IResizableDraggable);
        }

        /// <summary>
        /// Sets MouseEdge from the client position, and a point outside 0 to width or 0 to height
        /// gives no edge. Left wins over right, and top over bottom, when both are in range, which
        /// can happen only for sizes of 8 pixels or less.
        /// </summary>
        private static void UpdateMouseEdgeProperties(IResizableDraggable control, Point location)
        {
            var controlData = GetControlData(control);
            if (controlData == null)
            {
                return;
            }

            if (!controlData.ResizingEnabled)
            {
                return;
            }

            var mouseEdge = Edge.None;
            var width = control.Size.Width;
            var height = control.Size.Height;
            if (location.X >= 0 && location.X <= width && location.Y >= 0 && location.Y <= height)
            {
                if (location.X <= MIN_EDGE_DIFFERENCE)
                {
                    mouseEdge |= Edge.Left;
                }
                else if (width - location.X <= MIN_EDGE_DIFFERENCE)
                {
                    mouseEdge |= Edge.Right;
                }

                if (location.Y <= MIN_EDGE_DIFFERENCE)
                {
                    mouseEdge |= Edge.Top;
                }
                else if (height - location.Y <= MIN_EDGE_DIFFERENCE)
                {
                    mouseEdge |= Edge.Bottom;
                }
            }

            // The cursor is saved only while no edge is recorded, so it is the one that was shown
            // before any resize cursor replaced it.
            if (controlData.MouseEdge == Edge.None)
            {
                controlData.DefaultCursor = control.Cursor;
            }
            controlData.MouseEdge = mouseEdge;
        }

        /// <summary>
        /// Unsubscribing the handlers and dropping the state reverses the registration made in
        /// SetResizableDraggable.
        /// </summary>
        private static void RemoveControl(IResizableDraggable control)
        {
            if (control == null)
            {
                return;
            }

            control.MouseDown -= control_MouseDown;
            control.MouseUp -= control_MouseUp;
            control.MouseMove -= control_MouseMove;
            control.MouseLeave -= control_MouseLeave;
            control.Disposed -= control_Disposed;
            controls.Remove(control);
        }

        /// <summary>
        /// Shared by every registered control and keyed by the control instance; entries are
        /// removed only through RemoveControl.
        /// </summary>
        private readonly static Dictionary<IResizableDraggable, ControlData> controls = new Dictionary<IResizableDraggable, ControlData>();

        /// <summary>
        /// Per-control options, operation flags and start values that the mouse handlers read and
        /// update.
        /// </summary>
        private class ControlData
        {
            public bool DraggingEnabled;
            public bool ResizingEnabled;
            public bool Dragging;
            /// <summary>
            /// Client location of the press; it is not updated while the mouse moves.
            /// </summary>
            public Point CursorStartPoint;
            public bool MoveIsInterNal;
            public bool Resizing;
            /// <summary>
            /// Control size when the resize started, used by the right and bottom sides.
            /// </summary>
            public Size CurrentControlStartSize;
            public Edge MouseEdge;
            /// <summary>
            /// Cursor to restore after an operation, captured in UpdateMouseEdgeProperties and when
            /// a drag starts.
            /// </summary>
            public Cursor DefaultCursor;
            public bool StayInParentsBounds;

            /// <summary>
            /// A drag always shows SizeAll; otherwise the cursor follows the recorded edge, and no
            /// edge or any unlisted value falls back to DefaultCursor.
            /// </summary>
            public Cursor GetCursor()
            {
                if (this.Dragging)
                {
                    return Cursors.SizeAll;
                }

                switch (this.MouseEdge)
                {
                    case Edge.Top:
                    case Edge.Bottom:
                        return Cursors.SizeNS;
                    case Edge.Left:
                    case Edge.Right:
                        return Cursors.SizeWE;
                    case Edge.TopLeft:
                    case Edge.BottomRight:
                        return Cursors.SizeNWSE;
                    case Edge.BottomLeft:
                    case Edge.TopRight:
                        return Cursors.SizeNESW;
                    case Edge.None:
                    default:
                        return DefaultCursor;
                }

            }

            /// <summary>
            /// True only when every flag in edge is also set in MouseEdge, so a combined MouseEdge
            /// matches each single flag it contains.
            /// </summary>
            public bool IsMouseAtEdge(Edge edge)
            {
                return (this.MouseEdge & edge) == edge;
            }
        }
    }
}
