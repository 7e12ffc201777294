/*
 * Holds an immutable float interval. Each endpoint that fails IsValid is replaced by 0, and the
 * maximum is raised to at least minimum plus an optional minimum width.
 */
using System;
using System.Globalization;
using System.Threading;

namespace lanviTor.Infrastructure
{
    public struct RangeF
    {
        public static readonly RangeF Empty = new RangeF();

        public static readonly RangeF NaN = new RangeF(float.NaN, float.NaN);

        private readonly float minimum;

        private readonly float maximum;

        public RangeF(float min, float max, float minDifference = 0)
        {
            if (!min.IsValid())
                min = 0.0f;
            minimum = min;

            if (!max.IsValid())
                max = 0.0f;

            // For example, min 2, max 3 and minDifference 5 give Maximum 7. Without minDifference,
            // a max below min is raised to min.
            maximum = Math.Max(min + minDifference, max);
        }

        public float Minimum
        {
            get { return minimum; }
        }
        public float Maximum
        {
            get { return maximum; }
        }
        public float Difference
        {
            get { return maximum - minimum; }
        }

        public bool Contains(float f)
        {
            return (f >= this.minimum && f <= this.maximum);
        }

        /// <summary>
        /// Returns the smallest range that covers all inputs. A null or empty argument gives Empty,
        /// which is 0 to 0.
        /// </summary>
        public static RangeF Combine(params RangeF[] ranges)
        {
            if (ranges == null || ranges.Length == 0)
                return Empty;

            float minimum = ranges[0].minimum;
            float maximum = ranges[0].maximum;

            for (var i = 1; i < ranges.Length; i++)
            {
                if (ranges[i].minimum < minimum)
                    minimum = ranges[i].minimum;
                if (ranges[i].maximum > maximum)
                    maximum = ranges[i].maximum;
            }

            return new RangeF(minimum, maximum);
        }

        public static explicit operator RangeF(Range p)
        {
            // Difference is passed as the minimum width, so the result keeps at least the source's
            // span after the float conversion.
            return new RangeF((float)p.Minimum, (float)p.Maximum, (float)p.Difference);
        }

        public override string ToString()
        {
            // Both bounds and the separator follow the UI culture; under en-US, a range from 1 to
            // 5 prints as "1, 5".
            var cultureInfo = Thread.CurrentThread.CurrentUICulture;
            var separatorText = cultureInfo.TextInfo.ListSeparator + " ";
            return minimum.ToString(cultureInfo) + separatorText + maximum.ToString(cultureInfo);
        }
    }
}
