/*
 * Type converter for enums that shows each member as the text of its DescriptionAttribute and
 * reads that text back. Converting to string falls back to the member name, or to the plain value
 * text when there is no description. Converting from string first looks for an exact description
 * match across the enum's fields, then hands the text to Enum.Parse. That means names and numeric
 * strings still work, and unknown text makes Enum.Parse throw.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace lanviTor.Infrastructure {
  public class EnumWithDescriptionConverter : EnumConverter {
    public EnumWithDescriptionConverter(Type type)
      : base(type) {
    }

    /// <summary>
    /// Only string is offered as a target; ConvertTo itself ignores destinationType and always
    /// returns text.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
      return destinationType == typeof(string);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
      // Null is treated as the enum's zero value. A value with no member of its own (a flags
      // combination, an undefined number) has no description and is shown as its text.
      if (value == null)
        value = Enum.ToObject(EnumType, 0);

      string name = Enum.GetName(EnumType, value);
      if (name == null)
        return value.ToString();

      var fieldInfo = EnumType.GetField(name);
      var attribute = Attribute.GetCustomAttribute(fieldInfo, typeof(System.ComponentModel.DescriptionAttribute)) as DescriptionAttribute;
      if (attribute == null)
        return value.ToString();

      return attribute.Description;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
      return sourceType == typeof(string);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
      // A non-string value, including null, maps to the first entry of Enum.GetValues, which sorts
      // members by value rather than by declaration order.
      if (!(value is string text))
        return Enum.GetValues(EnumType).GetValue(0);

      foreach (var fi in EnumType.GetFields()) {
        if (Attribute.GetCustomAttribute(fi, typeof(System.ComponentModel.DescriptionAttribute)) is DescriptionAttribute attribute) {
          // The match is exact and case-sensitive; a description differing only in case falls
          // through to Enum.Parse.
          if (text == attribute.Description) {
            return Enum.Parse(EnumType, fi.Name);
          }
        }
      }

      return Enum.Parse(EnumType, text);
    }
  }
}
