using System;
using System.ComponentModel;

namespace lanviTor.Windows
{
	/// <summary>Indicates whether a property should appear in the Help control.</summary>
	/// <filterpriority>1</filterpriority>
	[AttributeUsage(AttributeTargets.Property)]
	public class IsBrowsableAttribute : Attribute
	{
		/// <summary>Property is browsable.</summary>
		/// <filterpriority>1</filterpriority>
		public static readonly IsBrowsableAttribute Yes = new IsBrowsableAttribute(true);

		/// <summary>Specifies whether a property should appear in the Help control.</summary>
		/// <param name="browsable">true to allow the property to appear in the Help control; otherwise, false. </param>
		/// <filterpriority>1</filterpriority>
		public IsBrowsableAttribute(bool browsable)
		{
			// Fixed at construction; there is no public setter.
			Browsable = browsable;
		}

		/// <summary>Gets a value indicating whether the property or object should appear in the Help control.</summary>
		/// <returns>true if the property or object should appear in the Help; otherwise, false.</returns>
		/// <filterpriority>1</filterpriority>
		public bool Browsable { get; private set; }

		/// <summary>Returns whether the value of the given object is equal to the current <see cref="IsBrowsableAttribute" />.</summary>
		/// <returns>true if the value of the given object is equal to that of the current value; otherwise, false.</returns>
		/// <param name="obj">The object to test the value equality of.</param>
		/// <filterpriority>2</filterpriority>
		public override bool Match(object obj)
		{
			// Any other attribute type, including null, never matches.
			IsBrowsableAttribute ba = obj as IsBrowsableAttribute;
			if (ba == null) return false;
			// Compares Browsable only, so derived attributes match regardless of Order or
			// UseInStringConversion.
			return (ba.Browsable == Browsable);
		}

		/// <summary>Determines if this attribute is the default. </summary>
		/// <returns>true if the attribute is the default value for this attribute class; otherwise, false.</returns>
		/// <filterpriority>2</filterpriority>
		public override bool IsDefaultAttribute()
		{
			// Not browsable is the default state, so false counts as the default attribute.
			return !Browsable;
		}
	}
	

	/// <summary>
	/// A browsable attribute, that can be order with a custom order.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class CustomBrowsableAttribute : IsBrowsableAttribute
	{
		/// <summary>
		/// Gets the order of the property.
		/// </summary>
		/// <value>The order.</value>
		public int Order { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether [use in string conversion].
		/// </summary>
		/// <value><c>true</c> if [use in string conversion]; otherwise, <c>false</c>.</value>
		public bool UseInStringConversion { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomBrowsableAttribute" /> class.
		/// </summary>
		/// <param name="order">The order of the property [lower order displayed first].</param>
		public CustomBrowsableAttribute(int order)
			: this(true, order)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomBrowsableAttribute" /> class.
		/// </summary>
		/// <param name="browsable">if set to <c>true</c> [browsable].</param>
		/// <param name="order">The order of the property [lower order displayed first].</param>
		public CustomBrowsableAttribute(bool browsable, int order)
			: base(browsable)
		{
			Order = order;
			// String conversion is on unless turned off after construction.
			UseInStringConversion = true;
		}
	}

	/// <summary>
	/// An attribute for defining how a class or struct can be convert from string and to string.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class CustomConvertableAttribute : Attribute
	{
		/// <summary>
		/// Gets or sets the string conversion method.
		/// </summary>
		/// <value>The string conversion method.</value>
		public StringConversionMethod StringConversionMethod { get; set; }

		/// <summary>
		/// Gets or sets the convert from string method.
		/// </summary>
		/// <value>The convert from string method.</value>
		public ConvertFromStringMethod ConvertFromStringMethod { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether creates the instance to update property.
		/// </summary>
		/// <value><c>true</c> if creates the instance to update property; otherwise, <c>false</c>.</value>
		public bool CreateInstanceToUpdateProperty { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomConvertableAttribute"/> class.
		/// </summary>
		public CustomConvertableAttribute()
		{
			// Defaults let conversion be chosen automatically and build new values through the
			// parameterless constructor; CreateInstanceToUpdateProperty stays false.
			StringConversionMethod = StringConversionMethod.Auto;
			ConvertFromStringMethod = ConvertFromStringMethod.CreateNewWithConstructor;
		}
	}
}
