using System;
using System.ComponentModel;
using System.Linq;

namespace lanviTor.Infrastructure {
  public static class TypeDescriptorContextExtensions {
    /// <summary>
    /// The first attribute of type T on the context's property; null without a context or
    /// property descriptor.
    /// </summary>
    public static T GetArgumentAttribute<T>(this ITypeDescriptorContext context) where T : Attribute {
      if (context == null || context.PropertyDescriptor == null)
        return null;

      return context.PropertyDescriptor.Attributes.OfType<T>().FirstOrDefault();
    }
  }
}
