using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace lanviTor.Windows
{
	/// <summary>
	/// Text box control on tool strip.
	/// </summary>
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)] //The item cannot be added to a System.Windows.Forms.MenuStrip on designer.
	public class FsToolStripTextBox : FsToolStripControlHost
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FsToolStripTextBox"/> class.
		/// </summary>
		public FsToolStripTextBox()
			: base(CreateControlInstance())
		{
		}

		/// <summary>
		/// Gets the FS text box.
		/// </summary>
		/// <value>The instance of FS text box control.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public FsTextBox FsTextBox
		{
			// Null if the hosted control is not an FsTextBox.
			get { return Control as FsTextBox; }
		}

		/// <summary>
		/// Creates the control instance to override the base.
		/// </summary>
		/// <returns>FsTextBox.</returns>
		private static Control CreateControlInstance()
		{
			// Static because the control is passed to the base constructor; AutoSize lets the text
			// box fit its height to its font.
			return new FsTextBox
			{
				AutoSize = true
			};
		}
	}
}
