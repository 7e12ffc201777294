/*
 * Converts a one-based TokenPoint to a zero-based TextPoint, so Row 3, Column 5 becomes
 * TextPoint(4, 2).
 */
using lanviTor.Infrastructure;
using Alsing.SourceCode;

namespace lanviTor.Windows.SyntaxBox
{
    public static class TokenPointExtensions
    {
        public static TextPoint ToTextPoint(this TokenPoint tokenPoint)
        {
            // A non-positive row or column yields a default TextPoint.
            if (tokenPoint.Row <= 0 || tokenPoint.Column <= 0)
                return new TextPoint();
            return new TextPoint(tokenPoint.Column - 1, tokenPoint.Row - 1);
        }
    }
}
