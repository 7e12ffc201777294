/*
 * Color blending helpers. Darken and Lighten blend toward black or white through Lerp, which
 * clamps the fraction to 0–1 and keeps the source alpha. RemoveAlpha makes a color fully opaque.
 */
using System.Drawing;

namespace lanviTor.Infrastructure {
  public static class ColorExtensions {
    public static Color RemoveAlpha(this Color color) {
      if (color.A == 255)
        return color;

      return Color.FromArgb(255, color);
    }

    public static Color Darken(this Color color, float percentage) {
      return color.Lerp(Color.Black, percentage);
    }

    public static Color Lighten(this Color color, float percentage) {
      return color.Lerp(Color.White, percentage);
    }

    public static Color Lerp(this Color color, Color to, float percentage) {
      if (percentage < 0f)
        percentage = 0f;
      else if (percentage > 1f)
        percentage = 1f;

      // Channels are truncated, not rounded: lightening a channel of 200 by 0.5 gives 200 + 0.5 ×
      // 55 = 227.5, which is stored as 227.
      var r = (byte)Lerp(color.R, to.R, percentage);
      var g = (byte)Lerp(color.G, to.G, percentage);
      var b = (byte)Lerp(color.B, to.B, percentage);
      return Color.FromArgb(color.A, r, g, b);
    }

    private static float Lerp(float start, float end, float percentage) {
      return start + percentage * (end - start);
    }
  }
}
