/*
 * Wraps a Windows Forms text box so that it holds a nullable double, kept rounded to
 * NumberOfDecimalDigits and inside MinValue..MaxValue. Each committed number goes through the
 * Value setter. That includes the Value and Text setters, Enter, losing focus and EndInit. The
 * setter rounds, clamps or refuses the number, rewrites the displayed text via UpdateText, then
 * raises ValueChanged and ValueRejected. Keystrokes and pastes are screened earlier by CheckFormat
 * against the text they would produce, so partial input such as a lone sign can sit in the box
 * until it is committed. While the initializing flag is set, setters only store raw values;
 * EndInit replays them in a fixed order.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using lanviTor.Infrastructure;

namespace lanviTor.Windows
{
	/// <summary>
	/// Represents Windows text box control that allows having interval and number of decimal digits.
	/// </summary>
	[System.ComponentModel.DefaultEvent("ValueChanged")]
	[System.ComponentModel.DefaultProperty("Value")]
	public class NumericTextBox : TextBox, System.ComponentModel.ISupportInitialize
	{
		#region Fields

		/// <summary>
		/// Backing fields for the bounds and digit count; outside initialization the setters keep
		/// minValue &lt;= maxValue, with both rounded to the digit count.
		/// </summary>
		private double minValue;
		private double maxValue;
		private int numberOfDecimalDigits;
		/// <summary>
		/// Backing store of Value; null means no number, which shows as a blank box only when
		/// AllowEmptyValue is true.
		/// </summary>
		private double? internalValue;
		/// <summary>
		/// Placeholder character last used to build StringFormat, kept so UpdateStringFormat can
		/// tell when ShowAllDecimalDigits has changed.
		/// </summary>
		private char formatChar;
		private bool showAllDecimalDigits;
		private bool allowEmptyValue;
		/// <summary>
		/// True between BeginInit and EndInit; while set, the MinValue, MaxValue and Value setters
		/// store raw values without rounding or clamping, and both events are suppressed.
		/// </summary>
		private bool initializing;

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the Value property value changes.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("_NumericTextBox")]
		[System.ComponentModel.DescriptionAttribute("Occurs when the Value property value changes.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		public event EventHandler ValueChanged;

		/// <summary>
		/// Occurs when the Value property value rejected because input text is invalid according to MinValue, MaxValue or NumberOfDecimalDigits properties.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("_NumericTextBox")]
		[System.ComponentModel.DescriptionAttribute("Occurs when the Value property value rejected because input text is invalid according to MinValue, MaxValue or NumberOfDecimalDigits properties.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		public event EventHandler<NumericTextBoxValueRejectedEventArgs> ValueRejected;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of NumericTextBox class.
		/// </summary>
		public NumericTextBox()
		{
			// Initialization mode lets the defaults below be stored in any order; EndInit then
			// rounds, clamps and renders the text once.
			this.BeginInit();

			// Set on the field because the property setter would call UpdateText at once.
			this.showAllDecimalDigits = true;
			this.SetAsNonNegativeInt32();
			this.Value = 0;
			this.CorrectValuesInInvalidRange = true;

			this.EndInit();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating minimum value to show.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("_NumericTextBox")]
		[System.ComponentModel.DefaultValueAttribute(0d)]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DescriptionAttribute("Gets or sets a value indicating minimum value to show.")]
		public double MinValue
		{
			get
			{
				return this.minValue;
			}
			set
			{
				// Stored first, so during initialization the raw value is kept as given.
				this.minValue = value;
				if (!this.initializing)
				{
					// Rounded to the current digit count, e.g. with 0 digits 2.6 becomes 3; a
					// lower maxValue is raised to match, and a non-null Value below the new
					// minimum is pulled up through the Value setter, which can raise ValueChanged.
					this.minValue = Math.Round(this.minValue, this.NumberOfDecimalDigits);
					if (this.minValue > this.maxValue)
					{
						this.maxValue = this.minValue;
					}
					if (this.Value < this.minValue && this.Value != null)
					{
						this.Value = this.minValue;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating maximum value to show.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("_NumericTextBox")]
		[System.ComponentModel.DefaultValueAttribute(2147483647d)]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DescriptionAttribute("Gets or sets a value indicating maximum value to show.")]
		public double MaxValue
		{
			get
			{
				return this.maxValue;
			}
			set
			{
				this.maxValue = value;
				if (!this.initializing)
				{
					// Mirror of MinValue: rounded, then minValue is lowered if it now exceeds
					// maxValue, and a non-null Value above it is pulled down.
					this.maxValue = Math.Round(this.maxValue, this.NumberOfDecimalDigits);
					if (this.maxValue < this.minValue)
					{
						this.minValue = this.maxValue;
					}
					if (this.Value > this.maxValue && this.Value != null)
					{
						this.Value = this.maxValue;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the number of decimal digits to show.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("_NumericTextBox")]
		[System.ComponentModel.DescriptionAttribute("Gets or sets a value indicating the number of decimal digits to show.")]
		[System.ComponentModel.DefaultValueAttribute(0)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public int NumberOfDecimalDigits
		{
			get
			{
				return this.numberOfDecimalDigits;
			}
			set
			{
				// Clamped to 0..15 because Math.Round accepts only that many digits; e.g. 20 is
				// stored as 15.
				if (value < 0)
				{
					value = 0;
				}
				else if (value > 15)
				{
					value = 15;
				}
				this.numberOfDecimalDigits = value;
				if (!this.initializing)
				{
					// Replaying the three setters re-rounds the bounds and the value with the new
					// count; e.g. going from 2 to 1 digits turns Value 1.27 into 1.3 and raises
					// ValueRejected with MoreDecimalDigitsThanAllowed.
					this.MinValue = this.minValue;
					this.MaxValue = this.maxValue;
					this.Value = this.internalValue;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the NumericTextBox show all decimal digits.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("_NumericTextBox")]
		[System.ComponentModel.DescriptionAttribute("Gets or sets a value indicating whether the NumericTextBox show all decimal digits.")]
		[System.ComponentModel.DefaultValueAttribute(true)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public bool ShowAllDecimalDigits
		{
			get
			{
				return this.showAllDecimalDigits;
			}
			set
			{
				// Only the display changes; Value is untouched.
				this.showAllDecimalDigits = value;
				this.UpdateText();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the NumericTextBox allows entering empty text.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("_NumericTextBox")]
		[System.ComponentModel.DescriptionAttribute("Gets or sets a value indicating whether the NumericTextBox allows entering empty text.")]
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public bool AllowEmptyValue
		{
			get
			{
				return this.allowEmptyValue;
			}
			set
			{
				this.allowEmptyValue = value;
				// Turning empty values off while Value is null replaces it with MinValue;
				// otherwise only the text is rebuilt, so turning them on with a null Value blanks
				// the box.
				if (!this.allowEmptyValue && !this.Value.HasValue)
				{
					this.Value = this.MinValue;
				}
				else
				{
					this.UpdateText();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the NumericTextBox corrects values in invalid range defined by MinValue and MaxValue.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("_NumericTextBox")]
		[System.ComponentModel.DescriptionAttribute("Gets or sets a value indicating whether the NumericTextBox corrects values in invalid range defined by MinValue and MaxValue.")]
		[System.ComponentModel.DefaultValueAttribute(true)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public bool CorrectValuesInInvalidRange { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the Double value of NumericTextBox.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("_NumericTextBox")]
		[System.ComponentModel.DefaultValueAttribute(0d)]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DescriptionAttribute("Gets or sets a value indicating the Double value of NumericTextBox.")]
		public double? Value
		{
			get
			{
				return this.internalValue;
			}
			set
			{
				// During initialization the value is stored unrounded and unchecked; EndInit
				// passes it back through this setter.
				if (this.initializing)
				{
					this.internalValue = value;
					return;
				}

				// Previous value, compared at the end to decide whether ValueChanged fires.
				var currentInternalValue = this.internalValue;
				var rejectionReason = NumericTextBoxValueRejectionReason.None;
				// The unrounded request, which is what ValueRejected reports; a null request never
				// reaches that event.
				var requestedValue = value.GetValueOrDefault();

				if (value == null)
				{
					// Null is stored even when AllowEmptyValue is false; UpdateText then shows 0
					// while Value stays null.
					this.internalValue = null;
				}
				else
				{
					// Comparisons use values rounded to the digit count, so with 2 digits and
					// MaxValue 5, a request of 5.004 counts as 5.00 and is inside the range; it is
					// stored as 5 and reported as MoreDecimalDigitsThanAllowed.
					double sMinValue = Math.Round(this.minValue, this.NumberOfDecimalDigits);
					double sMaxValue = Math.Round(this.maxValue, this.NumberOfDecimalDigits);
					double sValue = Math.Round(value.Value, this.NumberOfDecimalDigits);

					// Above the maximum: with correction on, the value is clamped and reported
					// later as corrected; with it off, the text is reset to the unchanged Value,
					// ValueRejected fires with corrected false and the setter stops.
					if (sValue > sMaxValue)
					{
						if (this.CorrectValuesInInvalidRange)
						{
							rejectionReason = NumericTextBoxValueRejectionReason.GreaterThanMaxValue;
							sValue = sMaxValue;
						}
						else
						{
							this.UpdateText();
							this.OnValueRejected(NumericTextBoxValueRejectionReason.GreaterThanMaxValue, requestedValue, corrected: false);
							return;
						}
					}
					// Same handling below the minimum; e.g. with MinValue 0 and correction on, -4
					// is stored as 0 and reported as LessThanMinValue.
					if (sValue < sMinValue)
					{
						if (this.CorrectValuesInInvalidRange)
						{
							rejectionReason = NumericTextBoxValueRejectionReason.LessThanMinValue;
							sValue = sMinValue;
						}
						else
						{
							this.UpdateText();
							this.OnValueRejected(NumericTextBoxValueRejectionReason.LessThanMinValue, requestedValue, corrected: false);
							return;
						}
					}
					this.internalValue = sValue;
					// When no clamp happened, any difference between the request and the stored
					// value can only come from rounding, so it is reported as too many decimal
					// digits.
					if (rejectionReason == NumericTextBoxValueRejectionReason.None && requestedValue != this.internalValue)
					{
						rejectionReason = NumericTextBoxValueRejectionReason.MoreDecimalDigitsThanAllowed;
					}
				}
				// Text is rewritten before the events so handlers read text that matches Value;
				// ValueChanged fires only when the stored value differs, and a correction is
				// reported after it.
				this.UpdateText();
				if (this.internalValue != currentInternalValue)
				{
					this.OnValueChanged();
				}
				if (rejectionReason != NumericTextBoxValueRejectionReason.None)
				{
					this.OnValueRejected(rejectionReason, requestedValue, corrected: true);
				}
			}
		}

		/// <summary>
		/// Gets the Int16 value of NumericTextBox.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Int16 Int16Value
		{
			get
			{
				// Null reads as 0, out-of-range values saturate to the Int16 limits and the cast
				// truncates toward zero, e.g. 3.7 gives 3 and -3.7 gives -3.
				if (this.Value == null)
				{
					return 0;
				}
				else if (this.Value < Int16.MinValue)
				{
					return Int16.MinValue;
				}
				else if (this.Value > Int16.MaxValue)
				{
					return Int16.MaxValue;
				}
				return (Int16)this.Value.Value;
			}
		}

		/// <summary>
		/// Gets the Int32 value of NumericTextBox.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public int Int32Value
		{
			get
			{
				// Same scheme for Int32: null is 0, values past the limits saturate, others
				// truncate, e.g. 2.9 gives 2.
				if (this.Value == null)
				{
					return 0;
				}
				else if (this.Value < Int32.MinValue)
				{
					return Int32.MinValue;
				}
				else if (this.Value > Int32.MaxValue)
				{
					return Int32.MaxValue;
				}
				return (Int32)this.Value;
			}
		}

		/// <summary>
		/// Gets the Int64 value of NumericTextBox.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Int64 Int64Value
		{
			get
			{
				// Same scheme for Int64.
				if (this.Value == null)
				{
					return 0;
				}
				else if (this.Value < Int64.MinValue)
				{
					return Int64.MinValue;
				}
				else if (this.Value > Int64.MaxValue)
				{
					return Int64.MaxValue;
				}
				return (Int64)this.Value.Value;
			}
		}

		/// <summary>
		/// Gets the Single value of NumericTextBox.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Single SingleValue
		{
			get
			{
				// Null reads as 0; narrowing to float can lose precision, e.g. 16777217 becomes
				// 16777216.
				return (Single)(this.Value ?? 0);
			}
		}

		/// <summary>
		/// Gets the Double value of NumericTextBox.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Double DoubleValue
		{
			get
			{
				// Null reads as 0, so a missing number and zero look alike here; Value tells them
				// apart.
				return this.Value ?? 0;
			}
		}

		/// <summary>
		/// Gets the string format for text.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public string StringFormat { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating the text of the NumericTextBox.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				// Assigned text is parsed and routed through the Value setter, which rewrites
				// base.Text in its own format; e.g. with 2 digits shown in full, assigning "3"
				// reads back as 3.00 in the current culture's notation.
				this.Value = this.ParseText(value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the Text value of the NumericTextBox is empty.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool IsEmpty
		{
			get
			{
				// Compares the displayed text, which UpdateText blanks only for a null Value with
				// AllowEmptyValue on; deleting the text by hand before it is committed also makes
				// this true.
				return this.Text == string.Empty;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets options for the control as Int32 value
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int",
																																																			 Justification = "The decision is deliberate.")]
		public void SetAsNonNegativeInt32()
		{
			// Bounds go first and the digit count last; its setter replays both bounds and Value,
			// so the final state is rounded and clamped.
			this.MinValue = 0;
			this.MaxValue = Int32.MaxValue;
			this.NumberOfDecimalDigits = 0;
		}

		/// <summary>
		/// Sets options for the control as Int32 value
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int",
																																																			 Justification = "The decision is deliberate.")]
		public void SetAsInt32()
		{
			// A negative MinValue also lets CheckFormat accept a leading sign.
			this.MinValue = Int32.MinValue;
			this.MaxValue = Int32.MaxValue;
			this.NumberOfDecimalDigits = 0;
		}

		/// <summary>
		/// Sets options for the control as Double value
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double",
																																																			 Justification = "The decision is deliberate.")]
		public void SetAsNonNegativeDouble()
		{
			// With three digits shown in full, 2.5 displays as 2.500 in a culture that uses a dot.
			this.ShowAllDecimalDigits = true;
			this.MinValue = 0;
			this.MaxValue = Int32.MaxValue;
			this.NumberOfDecimalDigits = 3;
		}

		/// <summary>
		/// Sets options for the control as Double value
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double",
																																																			 Justification = "The decision is deliberate.")]
		public void SetAsDouble()
		{
			this.ShowAllDecimalDigits = true;
			// A negative MinValue enables sign input, as in SetAsInt32.
			this.MinValue = Int32.MinValue;
			this.MaxValue = Int32.MaxValue;
			this.NumberOfDecimalDigits = 3;
		}

		#endregion

		#region static

		/// <summary>
		/// Gets string representation of negative sign in current culture.
		/// </summary>
		public static string NegativeSign { get { return CultureInfo.CurrentCulture.NumberFormat.NegativeSign; } }

		/// <summary>
		/// Gets string representation of decimal separator in current culture.
		/// </summary>
		public static string NumberDecimalSeparator { get { return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; } }

		#endregion

		#region Private

		/// <summary>
		/// Writes base.Text directly because the Text setter would send the string back through
		/// ParseText and Value.
		/// </summary>
		private void UpdateText()
		{
			// A blank box is shown only when empty values are allowed; otherwise a null Value is
			// shown as 0.
			if (this.AllowEmptyValue && this.Value == null)
			{
				base.Text = string.Empty;
				return;
			}
			this.UpdateStringFormat();
			// ToString uses the current culture, matching the separator that CheckFormat and
			// ParseText expect.
			base.Text = this.Value.GetValueOrDefault().ToString(this.StringFormat);
		}

		private void UpdateStringFormat()
		{
			// '0' pads every decimal place and '#' drops trailing zeros; e.g. with 2 digits, 3.1
			// shows as 3.10 under "0.00" and as 3.1 under "0.##".
			char newChar = this.ShowAllDecimalDigits ? '0' : '#';
			// Rebuilt only when missing, when its length no longer equals "0." plus the digit
			// count, or when the placeholder changed.
			if (this.StringFormat == null || this.StringFormat.Length != this.NumberOfDecimalDigits + 2 || this.formatChar != newChar)
			{
				this.formatChar = newChar;
				this.StringFormat = "0." + new string(this.formatChar, this.NumberOfDecimalDigits);
			}
		}

		private string GetResultText(string keyInput)
		{
			// Text the box would hold if keyInput replaced the current selection; e.g. "12" with
			// the caret after "1" and "5" typed gives "152", and with all of "12" selected, "7"
			// gives "7".
			return this.Text.Substring(0, this.SelectionStart) + keyInput + this.Text.Substring(this.SelectionStart + this.SelectionLength);
		}

		private bool CheckFormat(string text)
		{
			// Blank or whitespace-only text passes only when empty values are allowed.
			if (string.IsNullOrWhiteSpace(text))
			{
				return this.AllowEmptyValue;
			}
			text = text.Trim();
			// A lone sign or separator is accepted as a half-typed number, but only when negatives
			// or decimals are possible.
			if (this.MinValue < 0 && text == NegativeSign)
			{
				return true;
			}
			if (this.NumberOfDecimalDigits > 0 && text == NumberDecimalSeparator)
			{
				return true;
			}
			// A separator at the end, as in "12.", is stripped so TryParse sees "12"; IndexOf
			// finds the first separator, so "1.2." is left intact and fails.
			if (this.NumberOfDecimalDigits > 0 && text.IndexOf(NumberDecimalSeparator, StringComparison.Ordinal) == text.Length - NumberDecimalSeparator.Length)
			{
				text = text.Substring(0, text.Length - NumberDecimalSeparator.Length);
			}
			// Group separators are always allowed, a leading sign only for a negative MinValue and
			// a decimal point only when decimals are allowed; digit count and range are left to
			// the Value setter at commit.
			var numberStyle = NumberStyles.None;
			numberStyle |= NumberStyles.AllowThousands;
			if (this.MinValue < 0)
			{
				numberStyle |= NumberStyles.AllowLeadingSign;
			}
			if (this.NumberOfDecimalDigits > 0)
			{
				numberStyle |= NumberStyles.AllowDecimalPoint;
			}
			Double result;
			return Double.TryParse(text, numberStyle, CultureInfo.CurrentCulture, out result);
		}

		/// <summary>
		/// Turns display text into a value for the Value setter; unlike CheckFormat it refuses
		/// nothing.
		/// </summary>
		private double? ParseText(string text)
		{
			if (text == null)
			{
				text = "";
			}
			text = text.Trim();
			// A lone sign or separator counts as empty, giving null when empty values are allowed
			// and 0 otherwise.
			if (this.MinValue < 0 && text == NegativeSign)
			{
				text = "";
			}
			if (this.NumberOfDecimalDigits > 0 && text == NumberDecimalSeparator)
			{
				text = "";
			}
			if (string.IsNullOrEmpty(text))
			{
				if (this.AllowEmptyValue)
				{
					return null;
				}
				return 0;
			}
			if (this.NumberOfDecimalDigits > 0 && text.IndexOf(NumberDecimalSeparator, StringComparison.Ordinal) == text.Length - NumberDecimalSeparator.Length)
			{
				text = text.Substring(0, text.Length - NumberDecimalSeparator.Length);
			}
			var numberStyle = NumberStyles.None;
			numberStyle |= NumberStyles.AllowThousands;
			if (this.MinValue < 0)
			{
				numberStyle |= NumberStyles.AllowLeadingSign;
			}
			if (this.NumberOfDecimalDigits > 0)
			{
				numberStyle |= NumberStyles.AllowDecimalPoint;
			}
			Double result;
			// On failure TryParse leaves result at 0, so unparsable text such as "1.2." commits as
			// 0.
			Double.TryParse(text, numberStyle, CultureInfo.CurrentCulture, out result);
			return result;
		}

		#endregion

		#region Override

		/// <summary>
		/// Receive and process window messages.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// Paste messages are checked against the text the paste would produce.
			const int WM_PASTE = 0x302;

			if (m.Msg == WM_PASTE)
			{
				try
				{
					var clipboardText = Clipboard.GetText();
					// Returning without base.WndProc drops the paste; empty clipboard text and any
					// exception here fall through to the normal paste.
					if (!string.IsNullOrEmpty(clipboardText) && !this.CheckFormat(this.GetResultText(clipboardText)))
					{
						m.Result = IntPtr.Zero;
						return;
					}
				}
				catch
				{
				}
			}

			base.WndProc(ref m);
		}

		/// <summary>
		/// Called when the user presses keyboard keys.
		/// </summary>
		/// <param name="e">An System.Windows.Forms.KeyPressEventArgs that contains the event data. </param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "e is validated by the base OnKeyPress method.")]
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Base runs first, so KeyPress subscribers can mark the key handled and skip the
			// checks below.
			base.OnKeyPress(e);
			if (e.Handled)
			{
				return;
			}
			// Enter commits the typed text through ParseText and Value, then moves the caret to
			// the end of the reformatted text.
			if (e.KeyChar == '\r')
			{
				this.Value = this.ParseText(base.Text);
				this.Select(this.Text.Length, 0);
				return;
			}
			// Backspace and any key with Ctrl held pass through unchecked here.
			if (e.KeyChar == (char)System.Windows.Forms.Keys.Back || Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Control))
			{
				return;
			}
			var keyText = e.KeyChar.ToString();
			// Digits, separator and sign are kept only if the resulting text passes CheckFormat;
			// e.g. with 0 digits, "." after "12" is refused because the decimal point is not
			// allowed.
			if (e.KeyChar >= '0' && e.KeyChar <= '9' || keyText == NumberDecimalSeparator || keyText == NegativeSign)
			{
				e.Handled = !this.CheckFormat(this.GetResultText(keyText));
			}
			else
			{
				// Every other character, letters included, is suppressed.
				e.Handled = true;
			}
		}

		/// <summary>
		/// Called when the Windows.Forms.TextBox loses focus.
		/// </summary>
		/// <param name="e">An System.EventArgs that contains the event data. </param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "e is validated by the base OnLeave method.")]
		protected override void OnLeave(EventArgs e)
		{
			// Typed text is committed before base.OnLeave, so Leave handlers see the rounded,
			// clamped Value.
			this.Value = this.ParseText(base.Text);
			base.OnLeave(e);
		}

		#endregion

		#region Protected

		/// <summary>
		/// Raises the ValueChanged event.
		/// </summary>
		protected virtual void OnValueChanged()
		{
			// Events are held back during initialization.
			if (this.initializing)
			{
				return;
			}
			this.ValueChanged.Raise(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the ValueRejected event.
		/// </summary>
		protected virtual void OnValueRejected(NumericTextBoxValueRejectionReason rejectionReason, double correctedValue, bool corrected)
		{
			if (this.initializing)
			{
				return;
			}
			// The value passed is the one the caller requested, before rounding or clamping.
			this.ValueRejected.Raise(this, new NumericTextBoxValueRejectedEventArgs(rejectionReason, correctedValue, corrected));
		}

		#endregion

		#region ISupportInitialize

		/// <summary>
		/// Signals the start of initialization.
		/// </summary>
		public void BeginInit()
		{
			// Until EndInit, property setters only store raw values.
			this.initializing = true;
		}

		/// <summary>
		/// Signals the end of initialization and applies the stored values.
		/// </summary>
		public void EndInit()
		{
			// The flag is cleared first so the replayed setters round and clamp; MinValue goes
			// before MaxValue so a maximum below the minimum is raised, and Value goes last so it
			// is checked against the final bounds.
			this.initializing = false;
			this.MinValue = this.minValue;
			this.MaxValue = this.maxValue;
			this.Value = this.internalValue;
		}

		#endregion
	}
}
