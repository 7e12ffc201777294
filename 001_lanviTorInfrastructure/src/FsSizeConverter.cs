/*
 * Size converter whose expandable sub-properties are limited to Width and Height, in that order.
 * It ignores the context, value and attribute filter passed in.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace lanviTor.Infrastructure {
  public class FsSizeConverter : SizeConverter {
    /// <summary>
    /// Serves as both the name filter and the sort order.
    /// </summary>
    private static readonly string[] PROPERTIES = { "Width", "Height" };

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      var properties = TypeDescriptor.GetProperties(typeof(Size), new Attribute[] { BrowsableAttribute.Yes });
      var propertyDescriptors = properties.OfType<PropertyDescriptor>()
                                          .Where(descriptor => PROPERTIES.Contains(descriptor.Name))
                                          .ToArray();
      return new PropertyDescriptorCollection(propertyDescriptors).Sort(PROPERTIES);
    }
  }
}
