/*
 * Named points on a RectangleF's edges, corners and center, computed from Left, Top, Width and
 * Height. Example: for the rectangle at (10, 20) of size 100 × 40, the center is (60, 40) and the
 * top middle is (60, 20).
 */
using System.Drawing;

namespace lanviTor.Infrastructure {
  public static class RectangleFExtensions {
    public static PointF GetTopMiddle(this RectangleF rectangle) {
      return new PointF(rectangle.Left + rectangle.Width / 2f, rectangle.Top);
    }
    public static PointF GetBottomMiddle(this RectangleF rectangle) {
      return new PointF(rectangle.Left + rectangle.Width / 2f, rectangle.Bottom);
    }
    public static PointF GetLeftMiddle(this RectangleF rectangle) {
      return new PointF(rectangle.Left, rectangle.Top + rectangle.Height / 2f);
    }
    public static PointF GetRightMiddle(this RectangleF rectangle) {
      return new PointF(rectangle.Right, rectangle.Top + rectangle.Height / 2f);
    }
    public static PointF GetTopLeft(this RectangleF rectangle) {
      return new PointF(rectangle.Left, rectangle.Top);
    }
    public static PointF GetTopRight(this RectangleF rectangle) {
      return new PointF(rectangle.Right, rectangle.Top);
    }
    public static PointF GetBottomLeft(this RectangleF rectangle) {
      return new PointF(rectangle.Left, rectangle.Bottom);
    }
    public static PointF GetBottomRight(this RectangleF rectangle) {
      return new PointF(rectangle.Right, rectangle.Bottom);
    }
    /// <summary>
    /// Midpoints use half of Width and Height added to Left and Top; for (10, 20, 100, 40), that
    /// gives 10 + 50 = 60 and 20 + 20 = 40.
    /// </summary>
    public static PointF GetCenter(this RectangleF rectangle) {
      return new PointF(rectangle.Left + rectangle.Width / 2f, rectangle.Top + rectangle.Height / 2f);
    }
  }
}
