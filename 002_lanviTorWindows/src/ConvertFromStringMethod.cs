using System;
using System.Linq;

namespace lanviTor.Windows
{
	/// <summary>
	/// Indicates which method will convert from string.
	/// </summary>
	public enum ConvertFromStringMethod
	{
		/// <summary>
		/// Use the empty constructor to create a new instance and use the instance to set a value.
		/// </summary>
		CreateNewWithConstructor,
		/// <summary>
		/// Use static method like Enum.Parse[] to parse the string into the property\method\event.
		/// </summary>
		StaticMethodParse,
		/// <summary>
		/// Use the junction method to infer a result.
		/// </summary>
		Junction,
		/// <summary>
		/// Let the framework automaticly decide.
		/// </summary>
		Auto
	}
}
