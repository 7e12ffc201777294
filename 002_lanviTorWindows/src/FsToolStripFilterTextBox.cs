using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace lanviTor.Windows
{
	/// <summary>
	/// Text box that can be filter.
	/// </summary>
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)] //The item cannot be added to a System.Windows.Forms.MenuStrip on designer.
	public class FsToolStripFilterTextBox : FsToolStripControlHost
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FsToolStripFilterTextBox"/> class.
		/// </summary>
		public FsToolStripFilterTextBox()
			: base(CreateControlInstance())
		{
		}

		/// <summary>
		/// Gets or sets the color of the filter back.
		/// </summary>
		/// <value>The color of the filter back.</value>
		[DefaultValue(typeof(Color), FsFilterTextBox.DEFAULT_FILTER_BACK_COLOR)]
		public Color FilterBackColor
		{
			// FsFilterTextBox here is the property below, not the type; the value lives on the
			// hosted control.
			get { return FsFilterTextBox.FilterBackColor; }
			set { FsFilterTextBox.FilterBackColor = value; }
		}

		/// <summary>
		/// Gets or sets the cue text. http://msdn.microsoft.com/en-us/library/windows/desktop/bb761639.aspx
		/// </summary>
		/// <value>The cue text.</value>
		[DefaultValue(FsFilterTextBox.DEFAULT_CUE_TEXT)]
		public string CueText
		{
			get { return FsFilterTextBox.CueText; }
			set { FsFilterTextBox.CueText = value; }
		}

		/// <summary>
		/// Gets the FS text box.
		/// </summary>
		/// <value>The instance of FS text box control.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public FsFilterTextBox FsFilterTextBox
		{
			// Null if the hosted control is not an FsFilterTextBox.
			get { return Control as FsFilterTextBox; }
		}

		/// <summary>
		/// Creates the control instance to override the base.
		/// </summary>
		/// <returns>FsTextBox.</returns>
		private static Control CreateControlInstance()
		{
			// Static because the control must exist before the base constructor runs; AutoSize
			// lets the text box fit its height to its font.
			return new FsFilterTextBox
			{
				AutoSize = true
			};
		}
	}
}
