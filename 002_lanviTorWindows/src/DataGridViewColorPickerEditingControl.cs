/*
 * A ColorPicker shown as an editable combo box that serves as the grid's editing control for color
 * cells. Values pass between it and the grid as strings through the cell's shared ColorConverter.
 * The grid is told that the cell is dirty only when focus leaves the control.
 */
using System;
using System.Windows.Forms;

namespace lanviTor.Windows
{
	internal class DataGridViewColorPickerEditingControl : ColorPicker.ColorPicker,
			IDataGridViewEditingControl
	{
		public DataGridViewColorPickerEditingControl()
			: base()
		{
			Appearance = ColorPicker.ColorPicker.ColorPickerAppearance.EditableComboBox;
		}

		#region IDataGridViewEditingControl Members

		public object EditingControlFormattedValue
		{
			get
			{
				return DataGridViewColorPickerCell.ColorConverter.ConvertToString(Color);
			}
			set
			{
				// Values that are not strings are ignored; a string the converter cannot parse
				// sets black.
				string valueString = value as string;
				if (valueString != null)
				{
					try
					{
						Color = (System.Drawing.Color)
							DataGridViewColorPickerCell.ColorConverter.ConvertFromString(valueString);
					}
					catch
					{
						Color = System.Drawing.Color.Black;
					}
				}
			}
		}

		public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			return EditingControlFormattedValue;
		}

		public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
		{
			Font = dataGridViewCellStyle.Font;
		}

		public int EditingControlRowIndex { get; set; }

		public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
		{
			// Let the DataGridView know whether it should handle this keystroke or not
			switch (key & Keys.KeyCode)
			{
				// These navigation keys are reported as wanted whatever the grid asked for.
				case Keys.Left:
				case Keys.Up:
				case Keys.Down:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.PageDown:
				case Keys.PageUp:

					// Let the grid handle the key
					return true;

				default:
					// For any other key, the control claims the key only when the grid does not
					// want it.
					return !dataGridViewWantsInputKey;

			}
		}

		public void PrepareEditingControlForEdit(bool selectAll)
		{
			// No preparation needs to be done
		}

		public bool RepositionEditingControlOnValueChange { get { return false; } }

		public DataGridView EditingControlDataGridView { get; set; }

		public bool EditingControlValueChanged { get; set; }

		public Cursor EditingPanelCursor { get { return Cursor; } }

		#endregion

		protected virtual void NotifyDataGridViewOfValueChange()
		{
			// Marking the current cell dirty lets the grid treat it as changed and commit the
			// value.
			EditingControlValueChanged = true;
			if (EditingControlDataGridView != null)
			{
				EditingControlDataGridView.NotifyCurrentCellDirty(true);
			}
		}

		protected override void OnLeave(EventArgs eventargs)
		{
			base.OnLeave(eventargs);
			// Runs on every leave, even if the color was not changed.
			NotifyDataGridViewOfValueChange();
		}
	}
}
