/*
 * Describes one entry in an accordion: a key and text fixed at construction, plus an optional
 * image, drag-and-drop payload and extra buttons that can be replaced later.
 */
using System.Drawing;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows
{
	public class AccordionItem
	{
		public string Key { get; private set; }
		public string Text { get; private set; }
		[CanBeNull]
		public Image Image { get; set; }
		[CanBeNull]
		public object DragDropData { get; set; }
		[CanBeNull]
		public AccordionItemButton[] ItemButtons { get; set; }

		public AccordionItem([NotNull] string key, [NotNull] string text, Image image = null, object dragDropData = null,
							 AccordionItemButton[] itemButtons = null)
		{
			// Key and text are checked at once, so an item never exists with either one null.
			if (key == null) throw new System.ArgumentNullException("key");
			if (text == null) throw new System.ArgumentNullException("text");

			Key = key;
			Text = text;
			Image = image;
			DragDropData = dragDropData;
			ItemButtons = itemButtons;
		}
	}
}
