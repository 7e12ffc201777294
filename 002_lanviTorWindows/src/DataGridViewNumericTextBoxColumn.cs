/*
 * A grid column built around a DataGridViewNumericTextBoxCell template with the given range and
 * decimal settings. The parameterless form uses the int range and six digits. Only that cell type,
 * its subclasses, or null may replace the template.
 */
using System;
using System.Windows.Forms;

namespace lanviTor.Windows
{
	public class DataGridViewNumericTextBoxColumn : DataGridViewColumn
	{
		public DataGridViewNumericTextBoxColumn()
			:
			this(int.MinValue, int.MaxValue, false, 6)
		{ }

		public DataGridViewNumericTextBoxColumn(double minValue, double maxValue,
			bool showAllDecimalDigits, int numberOfDecimalDigits)
			:
			base(new DataGridViewNumericTextBoxCell(minValue, maxValue,
				showAllDecimalDigits, numberOfDecimalDigits))
		{}

		public override DataGridViewCell CellTemplate
		{
			get
			{
				return base.CellTemplate;
			}
			set
			{
				// IsAssignableFrom lets subclasses through; any other cell type throws.
				if ((value != null) &&
					!typeof(DataGridViewNumericTextBoxCell).IsAssignableFrom(
						value.GetType()))
				{
					throw new InvalidCastException(
						"Must be a DataGridViewNumericTextBoxCell");
				}

				base.CellTemplate = value;
			}
		}
	}
}
