/*
 * Property-grid editor that paints a small image beside a string property value. It looks the
 * value up in a string-to-Bitmap dictionary carried by ArgumentsAttribute on the property.
 * Painting is reported as supported only when GetArgument finds that attribute. PaintValue draws
 * nothing for non-string values, missing keys or null bitmaps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using Annotations = lanviTor.Infrastructure.Annotations;

namespace lanviTor.Infrastructure {
  public class FsSingleSelectionWithBitmapEditor : UITypeEditor {
    public override bool GetPaintValueSupported(ITypeDescriptorContext context) {
      return GetArgument(context) != null;
    }

    public override void PaintValue(PaintValueEventArgs e) {
      if (!(e.Value is string text))
        return;

      var argumentsAttribute = GetArgument(e.Context);
      if (argumentsAttribute == null || argumentsAttribute.Values == null || !argumentsAttribute.Values.TryGetValue(text, out var bitmap) || bitmap == null)
        return;

      var rectangle = e.Bounds;
      // The bitmap is scaled to fill the cell bounds supplied by the grid.
      e.Graphics.DrawImage(bitmap, rectangle);
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ArgumentsAttribute : Attribute {
      public ArgumentsAttribute(Dictionary<string, Bitmap> values) {
        Values = values;
      }

      public Dictionary<string, Bitmap> Values { get; private set; }
    }

    [Annotations.CanBeNull]
    private static ArgumentsAttribute GetArgument(ITypeDescriptorContext context) {
      return context.GetArgumentAttribute<ArgumentsAttribute>();
    }
  }
}
