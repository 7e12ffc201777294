/*
 * A grid cell that holds a Color, edits it with DataGridViewColorPickerEditingControl, and paints
 * it as a swatch followed by the color's text from ColorConverter. A value that is not a Color
 * falls back to black both when editing starts and when painting. The static ColorConverter is
 * shared with the editing control, which converts between strings and colors through it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace lanviTor.Windows
{
	public class DataGridViewColorPickerCell : DataGridViewTextBoxCell
	{
		private readonly StringFormat textFormat;
		private static readonly Color DEFAULT_COLOR = Color.Black;
		internal static readonly TypeConverter ColorConverter =
			new System.Drawing.ColorConverter();

		public DataGridViewColorPickerCell()
			:
			base()
		{
			// Color text is kept on a single line, left-aligned and vertically centered beside the
			// swatch.
			textFormat = new StringFormat(StringFormatFlags.NoWrap);
			textFormat.Alignment = StringAlignment.Near;
			textFormat.LineAlignment = StringAlignment.Center;
		}

		public override System.Type EditType
		{
			get { return typeof(DataGridViewColorPickerEditingControl); }
		}

		public override Type ValueType
		{
			get { return typeof(Color); }
		}

		public override object DefaultNewRowValue
		{
			get { return DataGridViewColorPickerCell.DEFAULT_COLOR; }
		}

		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
			DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue,
				dataGridViewCellStyle);

			DataGridViewColorPickerEditingControl editingControl =
				DataGridView.EditingControl as DataGridViewColorPickerEditingControl;
			if (editingControl == null)
			{
				return;
			}

			// Writes black back into the cell itself before handing the color to the editor.
			if (!(Value is Color))
			{
				Value = DEFAULT_COLOR;
			}

			editingControl.Color = (Color)Value;
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds,
				Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState,
				object value, object formattedValue, string errorText,
				DataGridViewCellStyle cellStyle,
				DataGridViewAdvancedBorderStyle advancedBorderStyle,
				DataGridViewPaintParts paintParts)
		{
			// A null formatted value lets the base class paint the background, borders and
			// selection without its own text, so the text below is the only text drawn.
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value,
				null, errorText, cellStyle, advancedBorderStyle, paintParts);

			Rectangle boxBounds;
			RectangleF textBounds;
			GetDisplayLayout(cellBounds, out boxBounds, out textBounds);

			Color color = (value is Color) ? (Color)value : DEFAULT_COLOR;

			// Both the swatch and the text are drawn only when the background part is requested.
			if ((paintParts & DataGridViewPaintParts.Background)
				== DataGridViewPaintParts.Background)
			{
				using (SolidBrush brush = new SolidBrush(color))
				{
					graphics.FillRectangle(brush, boxBounds);
					graphics.DrawRectangle(Pens.Black, boxBounds);
					graphics.DrawString(ColorConverter.ConvertToString(color), cellStyle.Font,
						Brushes.Black, textBounds, textFormat);
				}
			}
		}

		private void GetDisplayLayout(Rectangle cellBounds, out Rectangle boxBounds,
			out RectangleF textBounds)
		{
			// Example: with cell Left 0, Top 0, Bottom 22 and a menu button width of 18, the box
			// spans (4,4) to (26,16), because 0+27-1=26 and 22-4-2=16. The text then runs from X
			// 27 to Right-2 over the full cell height.
			boxBounds = Rectangle.FromLTRB(cellBounds.Left + 4, cellBounds.Top + 4,
				cellBounds.Left + Convert.ToInt32(1.5 * SystemInformation.MenuButtonSize.Width) - 1,
				cellBounds.Bottom - 4 - 2);
			textBounds = RectangleF.FromLTRB(boxBounds.Right + 1, cellBounds.Top,
				cellBounds.Right - 2, cellBounds.Bottom);
		}

	}
}
