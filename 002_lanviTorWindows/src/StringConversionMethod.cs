namespace lanviTor.Windows
{
	/// <summary>
	/// Indicates which method will convert property values to string.
	/// </summary>
	public enum StringConversionMethod
	{
		/// <summary>
		/// Use this method to conversion a method/property to string.
		/// </summary>
		UseToString,
		/// <summary>
		/// Use this method to joining all [return] values of method/property into one string with comma separated.
		/// </summary>
		CommaSeparatedValues,
		/// <summary>
		/// Use this method to children a method/property properties and create a string that contain all children.
		/// </summary>
		Children,
		/// <summary>
		/// Let the framework automaticly decide.
		/// </summary>
		Auto
	}
}
