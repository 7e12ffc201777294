/*
 * A grid column for color cells, whose template setter accepts only DataGridViewColorPickerCell,
 * its subclasses, or null.
 */
using System;
using System.Windows.Forms;

namespace lanviTor.Windows
{
	public class DataGridViewColorPickerColumn : DataGridViewColumn
	{
		public DataGridViewColorPickerColumn()
			:
			base(new DataGridViewColorPickerCell())
		{}

		public override DataGridViewCell CellTemplate
		{
			get
			{
				return base.CellTemplate;
			}
			set
			{
				// IsAssignableFrom admits subclasses; any other cell type throws
				// InvalidCastException.
				if ((value != null) &&
					!typeof(DataGridViewColorPickerCell).IsAssignableFrom(value.GetType()))
				{
					throw new InvalidCastException("Must be a ColorPicker");
				}

				base.CellTemplate = value;
			}
		}
		
	}
}
