using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace lanviTor.Windows
{
	/// <summary>
	/// TextBox that can change back color if contains some text.
	/// </summary>
	public class FsFilterTextBox : FsTextBox
	{
		internal const string DEFAULT_CUE_TEXT = "Enter text to filter";
		internal const string DEFAULT_FILTER_BACK_COLOR = "Cyan";

		/// <summary>
		/// Taken in the constructor before any filter colour is set; restored whenever the text is
		/// empty.
		/// </summary>
		private readonly Color defaultBackColor;
		private string cueText;

		/// <summary>
		/// Gets or sets the color of the filter back.
		/// </summary>
		/// <value>The color of the filter back.</value>
		[DefaultValue(typeof(Color), DEFAULT_FILTER_BACK_COLOR)]
		public Color FilterBackColor { get; set; }

		/// <summary>
		/// Gets or sets the cue text. http://msdn.microsoft.com/en-us/library/windows/desktop/bb761639.aspx
		/// </summary>
		/// <value>The cue text.</value>
		[DefaultValue(DEFAULT_CUE_TEXT)]
		public string CueText
		{
			get { return cueText; }
			set
			{
				cueText = value;
				// Sending the cue banner reads Handle, which creates the window handle if needed.
				this.SetCueText(value);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FsFilterTextBox"/> class.
		/// </summary>
		public FsFilterTextBox()
		{
			defaultBackColor = BackColor;
			FilterBackColor = Color.Cyan;
			CueText = DEFAULT_CUE_TEXT;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			// Whitespace-only text counts as empty and keeps the default colour.
			BackColor = String.IsNullOrWhiteSpace(Text) ? defaultBackColor : FilterBackColor;

			base.OnTextChanged(e);
		}
	}
}
