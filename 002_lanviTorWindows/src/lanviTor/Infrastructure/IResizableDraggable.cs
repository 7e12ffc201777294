/*
 * Contract for a control that can be moved and resized with the mouse: mouse events, capture,
 * cursor, bounds and size limits.
 */
namespace lanviTor.Infrastructure
{
    public interface IResizableDraggable
    {
        event System.Windows.Forms.MouseEventHandler MouseDown;
        event System.Windows.Forms.MouseEventHandler MouseUp;
        event System.Windows.Forms.MouseEventHandler MouseMove;
        event System.EventHandler MouseLeave;
        event System.EventHandler Disposed;

        bool Capture { get; set; }
        System.Windows.Forms.Cursor Cursor { get; set; }
        System.Drawing.Point Location { get; }
        System.Drawing.Size Size { get; }
        void SetBounds(int left, int top, int width, int height);

        System.Drawing.Size MaximumSize { get; }
        System.Drawing.Size MinimumSize { get; }
        /// <summary>
        /// The one member not named after a standard Control member; its nullable return lets an
        /// implementer return null.
        /// </summary>
        System.Drawing.Size? GetParentSize();
    }
}
