using System.Windows.Forms;

namespace lanviTor.Windows
{
	/// <summary>
	/// Text box that the lanviTor text boxes and tool strip hosts build on.
	/// </summary>
	public class FsTextBox : TextBox
	{
	}
}
