/*
 * A grid text cell holding a nullable double, edited through
 * DataGridViewNumericTextBoxEditingControl. The editor is configured from this cell's range and
 * decimal settings. Init stores those settings and derives the cell's display format from them.
 * Clone runs Init again so a copied cell carries the same limits and format.
 * InitializeEditingControl pushes the settings and the current value into the editor inside a
 * BeginInit/EndInit pair.
 */
using System;
using System.Windows.Forms;
using lanviTor.Infrastructure;

namespace lanviTor.Windows
{
	public class DataGridViewNumericTextBoxCell : DataGridViewTextBoxCell
	{
		private double minValue;
		private double maxValue;
		private bool showAllDecimalDigits;
		private int numberOfDecimalDigits;

		public DataGridViewNumericTextBoxCell(
			double minValue, double maxValue,
			bool showAllDecimalDigits, int numberOfDecimalDigits)
		{
			this.Init(minValue, maxValue,
				showAllDecimalDigits, numberOfDecimalDigits);
		}

		private void Init(double minValue, double maxValue,
			bool showAllDecimalDigits, int numberOfDecimalDigits)
		{
			this.minValue = minValue;
			this.maxValue = maxValue;
			this.showAllDecimalDigits = showAllDecimalDigits;
			this.numberOfDecimalDigits = numberOfDecimalDigits;

			// Example: 3 decimal digits give "0.###", so 2.5 shows as "2.5" and 1.23456 as
			// "1.235". Zero or negative digits give "0", which shows whole numbers only.
			if (numberOfDecimalDigits <= 0)
			{
				this.Style.Format = "0";
			}
			else
			{
				this.Style.Format = "0." + new string('#', numberOfDecimalDigits);
			}
		}

		/// <summary>
		/// By default the range is the int range, with up to six decimal digits.
		/// </summary>
		public DataGridViewNumericTextBoxCell() :
			this(int.MinValue, int.MaxValue, false, 6)
		{
		}

		public override object Clone()
		{
			object result = base.Clone();
			DataGridViewNumericTextBoxCell numericResult = result as DataGridViewNumericTextBoxCell;
			if (numericResult == null)
			{
				return result;
			}

			// Reapplies this cell's settings to the copy, including its style format.
			numericResult.Init(this.minValue, this.maxValue,
				this.showAllDecimalDigits, this.numberOfDecimalDigits);

			return numericResult;
		}

		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
			DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue,
				dataGridViewCellStyle);

			DataGridViewNumericTextBoxEditingControl editingControl =
				this.DataGridView.EditingControl
					as DataGridViewNumericTextBoxEditingControl;
			if (editingControl == null)
			{
				return;
			}

			editingControl.BeginInit();
			// Empty input is allowed in the editor, which matches the nullable cell value.
			editingControl.AllowEmptyValue = true;
			editingControl.MinValue = this.minValue;
			editingControl.MaxValue = this.maxValue;
			editingControl.NumberOfDecimalDigits = this.numberOfDecimalDigits;
			editingControl.ShowAllDecimalDigits = this.showAllDecimalDigits;

			double? value = (double?)this.GetValue(rowIndex);
			// An empty cell takes DefaultNewRowValue, which is null here; a stored value that
			// fails IsValid is shown as empty.
			if (!value.HasValue)
			{
				editingControl.Value = this.DefaultNewRowValue as double?;
			}
			else
			{
				editingControl.Value = value.Value.IsValid() ? value : null;
			}

			editingControl.EndInit();
		}

		public override Type EditType
		{
			get { return typeof(DataGridViewNumericTextBoxEditingControl); }
		}

		public override Type ValueType
		{
			get { return typeof(double?); }
		}

		public override object DefaultNewRowValue
		{
			get { return null; }
		}

		public override bool KeyEntersEditMode(KeyEventArgs e)
		{
			// Pad all digits, delete, backspace, negative sign, and period can enter edit mode
			if (Char.IsDigit((char)e.KeyData) ||
				(e.KeyData >= Keys.NumPad0 && e.KeyData <= Keys.NumPad9) ||
				e.KeyData == Keys.Back ||
				e.KeyData == Keys.Decimal ||
				e.KeyData == Keys.Subtract ||
				e.KeyData == Keys.OemMinus ||
				e.KeyData == Keys.OemPeriod ||
				e.KeyData == Keys.Delete)
			{
				return true;
			}

			return false;
		}

	}
}
