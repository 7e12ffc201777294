using System;

namespace lanviTor.Windows
{
	/// <summary>
	/// Why NumericTextBox did not take a value as given.
	/// </summary>
	public enum NumericTextBoxValueRejectionReason
	{
		None,
		GreaterThanMaxValue,
		LessThanMinValue,
		MoreDecimalDigitsThanAllowed
	}

	/// <summary>
	/// Carries the reason, the value as requested, and whether the box stored a corrected value
	/// instead (false when it kept its old value).
	/// </summary>
	public class NumericTextBoxValueRejectedEventArgs : EventArgs
	{
		public NumericTextBoxValueRejectedEventArgs(NumericTextBoxValueRejectionReason reason, double value, bool corrected)
		{
			Reason = reason;
			Value = value;
			Corrected = corrected;
		}

		public NumericTextBoxValueRejectionReason Reason { get; private set; }
		public double Value { get; private set; }
		public bool Corrected { get; private set; }
	}
}
