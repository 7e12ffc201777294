/*
 * Carries the clicked item to ItemClicked handlers, along with an item button's tag, which is null
 * unless a tag is passed or set afterwards.
 */
using System;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows
{
	public class AccordionItemEventArgs : EventArgs
	{
		[NotNull]
		public AccordionItem Item { get; private set; }

		[CanBeNull]
		public object ItemButtonTag { get; set; }

		public AccordionItemEventArgs([NotNull] AccordionItem item, object itemButtonTag = null)
		{
			Item = item;
			ItemButtonTag = itemButtonTag;
		}
	}
}
