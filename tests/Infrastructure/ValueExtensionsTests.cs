/*
 * Checks the value helpers in lanviTor.Infrastructure, one area per fact: colour arithmetic,
 * numeric validity, the description-based enum converter, I/O exception classification, RangeF,
 * rectangle anchors, list shuffling and lookup, and the KeepAlive result. Each fact builds its own
 * values, so the facts share no state and can run in any order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using lanviTor.Infrastructure;
using Xunit;

namespace Tests.Infrastructure
{
    public class ValueExtensionsTests
    {
        [Fact]
        public void ColorHelpersClampAndKeepAlpha()
        {
            var color = Color.FromArgb(128, 200, 101, 0);
            // RemoveAlpha sets A to 255 and leaves R, G and B as they are.
            Assert.Equal(Color.FromArgb(255, 200, 101, 0), color.RemoveAlpha());
            // Darken scales the colour channels but keeps alpha. 200 * 0.5 gives 100, and 101 *
            // 0.5 = 50.5 is expected to end as 50.
            var darker = color.Darken(0.5f);
            Assert.Equal(128, darker.A);
            Assert.Equal(100, darker.R);
            Assert.Equal(50, darker.G);
            // A factor of 3 would push every channel past 255. The expected white shows each
            // channel clamped at 255, while alpha stays 128.
            Assert.Equal(Color.FromArgb(128, 255, 255, 255).ToArgb(), color.Lighten(3f).ToArgb());
            // A negative amount is expected to give back the start colour unchanged, as an amount
            // of 0 would.
            Assert.Equal(color.ToArgb(), color.Lerp(Color.White, -1f).ToArgb());
        }

        [Fact]
        public void DoubleAndSingleValidityAndGetInteger()
        {
            // NaN and infinities count as invalid for both double and float.
            Assert.False(double.NaN.IsValid());
            Assert.False(float.PositiveInfinity.IsValid());
            Assert.True(1.5f.IsValid());
            // GetInteger returns a value only for a whole number that fits an int. 3.5 has a
            // fraction, 1e10 is above int.MaxValue and NaN has no value, so all three give null.
            Assert.Equal(3, 3.0.GetInteger());
            Assert.Null(3.5.GetInteger());
            Assert.Null(1e10.GetInteger());
            Assert.Null(double.NaN.GetInteger());
        }

        /// <summary>
        /// Apple has a Description and Pear has none, so the converter is tested on both the
        /// attribute text and the plain member name.
        /// </summary>
        public enum Fruit
        {
            [Description("Red apple")] Apple,
            Pear
        }

        [Fact]
        public void EnumWithDescriptionConverterBothWays()
        {
            var converter = new EnumWithDescriptionConverter(typeof(Fruit));
            Assert.Equal("Red apple", converter.ConvertTo(null, null, Fruit.Apple, typeof(string)));
            Assert.Equal("Pear", converter.ConvertTo(null, null, Fruit.Pear, typeof(string)));
            // A null value is expected to convert like Apple, the member with value 0. An
            // undefined value such as 5 falls back to its number.
            Assert.Equal("Red apple", converter.ConvertTo(null, null, null, typeof(string)));
            Assert.Equal("5", converter.ConvertTo(null, null, (Fruit)5, typeof(string)));
            // Reading back accepts either the description or the member name. Matching is
            // case-sensitive, so 'red apple' throws.
            Assert.Equal(Fruit.Apple, converter.ConvertFrom(null, null, "Red apple"));
            Assert.Equal(Fruit.Pear, converter.ConvertFrom(null, null, "Pear"));
            // A non-string input of 5 is expected to give Apple, not the undefined value 5.
            Assert.Equal(Fruit.Apple, converter.ConvertFrom(null, null, 5));
            Assert.Throws<ArgumentException>(() => converter.ConvertFrom(null, null, "red apple"));
        }

        [Fact]
        public void IsWriteFileExceptionRecognisesIoFailures()
        {
            // IOException, UnauthorizedAccessException and SecurityException count as write
            // failures and other types do not. A null exception gives false instead of throwing.
            Assert.True(new System.IO.IOException().IsWriteFileException());
            Assert.True(new UnauthorizedAccessException().IsWriteFileException());
            Assert.True(new System.Security.SecurityException().IsWriteFileException());
            Assert.False(new InvalidOperationException().IsWriteFileException());
            Assert.False(((Exception)null).IsWriteFileException());
        }

        [Fact]
        public void RangeFConstructorCombineContainsAndConversion()
        {
            // For these arguments the three-value constructor is expected to give a range from 5
            // to 6.
            var range = new RangeF(5, 2, 1);
            Assert.Equal(5f, range.Minimum);
            Assert.Equal(6f, range.Maximum);
            // NaN and infinite bounds are replaced by 0.
            var cleaned = new RangeF(float.NaN, float.PositiveInfinity);
            Assert.Equal(0f, cleaned.Minimum);
            Assert.Equal(0f, cleaned.Maximum);

            // Combine takes the smallest minimum and the largest maximum, here -2 and 7, so
            // Difference is 7 - (-2) = 9. With no ranges it gives Empty.
            var combined = RangeF.Combine(new RangeF(1, 3), new RangeF(-2, 0), new RangeF(2, 7));
            Assert.Equal(-2f, combined.Minimum);
            Assert.Equal(7f, combined.Maximum);
            Assert.Equal(9f, combined.Difference);
            Assert.Equal(RangeF.Empty, RangeF.Combine());
            // Contains includes the maximum itself: 7 is inside and 7.5 is outside.
            Assert.True(combined.Contains(7f));
            Assert.False(combined.Contains(7.5f));

            // The explicit conversion from Range narrows the double bounds to float.
            var converted = (RangeF)new Range(1.5, 4.0);
            Assert.Equal(1.5f, converted.Minimum);
            Assert.Equal(4f, converted.Maximum);
        }

        [Fact]
        public void RectangleAnchors()
        {
            // The rectangle starts at x 10, y 20 and is 40 wide and 60 high. Middle x is 10 + 40 /
            // 2 = 30, bottom is 20 + 60 = 80, middle y is 50 and right is 50.
            var rectangle = new RectangleF(10, 20, 40, 60);
            Assert.Equal(new PointF(30, 20), rectangle.GetTopMiddle());
            Assert.Equal(new PointF(30, 80), rectangle.GetBottomMiddle());
            Assert.Equal(new PointF(10, 50), rectangle.GetLeftMiddle());
            Assert.Equal(new PointF(50, 50), rectangle.GetRightMiddle());
            Assert.Equal(new PointF(50, 80), rectangle.GetBottomRight());
            Assert.Equal(new PointF(30, 50), rectangle.GetCenter());
        }

        [Fact]
        public void ShuffleKeepsElementsAndIndexOfFinds()
        {
            // Sorting the shuffled list must give back 0 to 49, so Shuffle neither drops nor
            // repeats an element.
            var list = Enumerable.Range(0, 50).ToList();
            list.Shuffle();
            Assert.Equal(Enumerable.Range(0, 50), list.OrderBy(i => i));

            // IndexOf returns the first match, which is 0 for the repeated 'a', and -1 when the
            // item is absent.
            IReadOnlyList<string> readOnly = new[] { "a", "b", "a" };
            Assert.Equal(0, readOnly.IndexOf("a"));
            Assert.Equal(1, readOnly.IndexOf("b"));
            Assert.Equal(-1, readOnly.IndexOf("c"));
        }

        [Fact]
        public void KeepAliveReportsFailureWhereTheSystemRefuses()
        {
            // Off Windows the kernel32 stand-in refuses, as Windows does when it cannot comply.
            Assert.False(KeepAlive.Set(KeepAliveOption.System | KeepAliveOption.Display));
            // A request with no options also reports false.
            Assert.False(KeepAlive.Set(KeepAliveOption.None));
        }
    }
}
