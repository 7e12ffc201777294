/*
 * Extension helpers for TextPoint: row-first ordering comparisons and conversion to TokenPoint.
 */
using Alsing.SourceCode;
using lanviTor.Infrastructure;

namespace lanviTor.Windows.SyntaxBox
{
    public static class SyntaxBoxExtensions
    {
        /// <summary>
        /// Orders by row (Y) first and then column (X); a null second point makes the first point
        /// compare greater.
        /// </summary>
        public static int Compare(this TextPoint point1, TextPoint point2)
        {
            if (point2 == null)
                return 1;
            var r = point1.Y.CompareTo(point2.Y);
            if (r != 0)
                return r;
            return point1.X.CompareTo(point2.X);
        }

        public static bool EqualsToPoint(this TextPoint point1, TextPoint point2)
        {
            return Compare(point1, point2) == 0;
        }

        public static bool GreaterThan(this TextPoint point1, TextPoint point2)
        {
            return Compare(point1, point2) > 0;
        }

        public static bool LessThan(this TextPoint point1, TextPoint point2)
        {
            return Compare(point1, point2) < 0;
        }

        public static TokenPoint ToTokenPoint(this TextPoint point)
        {
            // Adds one to each coordinate and passes row before column.
            return new TokenPoint(point.Y + 1, point.X + 1);
        }
    }
}
