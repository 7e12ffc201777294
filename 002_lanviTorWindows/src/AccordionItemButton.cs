/*
 * Immutable pairing of an image and a tooltip with a caller-chosen tag, all set once in the
 * constructor.
 */
using System.Drawing;

namespace lanviTor.Windows
{
	public class AccordionItemButton
	{
		public Image Image { get; private set; }
		public string Tooltip { get; private set; }
		public object Tag { get; private set; }

		public AccordionItemButton(Image image, string tooltip, object tag)
		{
			Image = image;
			Tooltip = tooltip;
			Tag = tag;
		}
	}
}
