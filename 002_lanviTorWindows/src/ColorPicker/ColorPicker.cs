using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace lanviTor.Windows.ColorPicker
{
	/// <summary>
	/// Picks a colour: a box showing the colour's name, where a name or "R, G, B" can be typed,
	/// and a drop-down button that edits the colour with the standard colour editor.
	/// </summary>
	public class ColorPicker : UserControl
	{
		public enum ColorPickerAppearance
		{
			EditableComboBox
		}

		private static readonly TypeConverter ColorConverter = new System.Drawing.ColorConverter();

		private readonly Panel swatch;
		private readonly TextBox textBox;
		private readonly Button dropDownButton;
		private Color color = Color.Black;
		private bool updatingText;

		public ColorPicker()
		{
			swatch = new Panel { Dock = DockStyle.Left, Width = 18, BorderStyle = BorderStyle.FixedSingle };
			textBox = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
			dropDownButton = new Button { Dock = DockStyle.Right, Width = SystemInformation.VerticalScrollBarWidth, Text = "\u25BE", FlatStyle = FlatStyle.Flat, TabStop = false };
			dropDownButton.FlatAppearance.BorderSize = 0;
			textBox.TextChanged += textBox_TextChanged;
			textBox.Leave += (s, e) => UpdateText();
			dropDownButton.Click += (s, e) => ShowColorEditor();

			Controls.Add(textBox);
			Controls.Add(swatch);
			Controls.Add(dropDownButton);
			Height = textBox.PreferredHeight;
			BackColor = SystemColors.Window;
			UpdateText();
		}

		[DefaultValue(ColorPickerAppearance.EditableComboBox)]
		public ColorPickerAppearance Appearance { get; set; }

		public Color Color
		{
			get { return color; }
			set
			{
				SetColor(value);
				UpdateText();
			}
		}

		/// <summary>
		/// The colour editor drops down below this control and its choice becomes the colour.
		/// </summary>
		private void ShowColorEditor()
		{
			var service = new WindowsFormsEditorService(this);
			var result = new ColorEditor().EditValue(service, color);
			if (!service.Canceled && result is Color)
			{
				Color = (Color)result;
			}
		}

		private void SetColor(Color value)
		{
			swatch.BackColor = value;
			color = value;
		}

		private void UpdateText()
		{
			updatingText = true;
			textBox.Text = ColorConverter.ConvertToString(color);
			updatingText = false;
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			if (updatingText)
			{
				return;
			}

			// Typed text that names no colour leaves the colour as it is; leaving the box shows
			// the colour's name again.
			try
			{
				var value = ColorConverter.ConvertFromString(textBox.Text);
				if (value is Color && !string.IsNullOrWhiteSpace(textBox.Text))
				{
					SetColor((Color)value);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
