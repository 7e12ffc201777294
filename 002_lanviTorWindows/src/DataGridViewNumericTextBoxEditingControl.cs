using System;
using System.Windows.Forms;

namespace lanviTor.Windows
{
	/// <summary>
	/// Hosts the numeric text box as the grid's editor. Values pass to and from the grid as the
	/// box's text, corrected by the box's own rules, which the cell parses into its double value.
	/// </summary>
	internal class DataGridViewNumericTextBoxEditingControl : NumericTextBox,
			IDataGridViewEditingControl
	{
		#region IDataGridViewEditingControl Members

		public object EditingControlFormattedValue
		{
			get
			{
				// Typed text is corrected (limits, decimals) as leaving the box would, before the
				// grid takes it.
				Text = Text;
				return Text;
			}
			set
			{
				var valueString = value as string;
				// Non-string values are ignored and leave the value unchanged.
				if (valueString != null)
				{
					Text = valueString;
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
			ForeColor = dataGridViewCellStyle.ForeColor;
			BackColor = dataGridViewCellStyle.BackColor;
		}

		public int EditingControlRowIndex { get; set; }

		public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
		{
			switch (key & Keys.KeyCode)
			{
				// These move the caret inside the box instead of the grid's current cell.
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
					return true;

				default:
					return !dataGridViewWantsInputKey;
			}
		}

		public void PrepareEditingControlForEdit(bool selectAll)
		{
			if (selectAll)
			{
				SelectAll();
			}
			else
			{
				Select(Text.Length, 0);
			}
		}

		public bool RepositionEditingControlOnValueChange { get { return false; } }

		public DataGridView EditingControlDataGridView { get; set; }

		public bool EditingControlValueChanged { get; set; }

		public Cursor EditingPanelCursor { get { return Cursor; } }

		#endregion

		protected virtual void NotifyDataGridViewOfValueChange()
		{
			EditingControlValueChanged = true;
			if (EditingControlDataGridView != null)
			{
				EditingControlDataGridView.NotifyCurrentCellDirty(true);
			}
		}

		protected override void OnValueChanged()
		{
			base.OnValueChanged();
			NotifyDataGridViewOfValueChange();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			// Typing changes the value only on commit, so the cell is marked dirty as soon as the
			// user edits the text.
			if (ContainsFocus)
			{
				NotifyDataGridViewOfValueChange();
			}
		}
	}
}
