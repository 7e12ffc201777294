using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows
{
	/// <summary>
	/// One tab of an Accordion: a title row that expands and collapses the tab on click, and one
	/// row per AccordionItem. Fonts, colours and sizes come from the owning Accordion.
	/// </summary>
	public class AccordionTab : Control
	{
		private const int TITLE_PADDING = 6;

		private readonly List<AccordionItem> items;
		private readonly ToolTip toolTip = new ToolTip();
		private bool expanded = true;
		private int mouseOverIndex = -1;
		private string shownToolTip;
		private AccordionItem pressedItem;
		private Point pressedLocation;

		public event EventHandler<AccordionItemEventArgs> ItemClicked;

		public AccordionTab([NotNull] string title, IEnumerable<AccordionItem> items = null)
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			Text = title;
			this.items = items != null ? items.ToList() : new List<AccordionItem>();
		}

		public bool Expanded
		{
			get { return expanded; }
			set
			{
				expanded = value;
				// The owner lays the tabs out again, which also updates this tab's height.
				if (Owner != null)
				{
					Owner.Refresh();
				}
				else
				{
					Refresh();
				}
			}
		}

		[CanBeNull]
		private Accordion Owner
		{
			get { return Parent as Accordion; }
		}

		private int TitleHeight
		{
			get
			{
				var font = Owner != null ? Owner.DefaultTitleFont : Font;
				var image = Owner != null ? Owner.TabExpandedImage : null;
				return Math.Max(font.Height, image != null ? image.Height : 0) + TITLE_PADDING;
			}
		}

		private int ItemHeight
		{
			get { return Owner != null ? Owner.DefaultItemHeight : Font.Height + 4; }
		}

		/// <summary>
		/// The height follows the state: the title row, plus the item rows while expanded.
		/// </summary>
		public override void Refresh()
		{
			UpdateHeight();
			base.Refresh();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			UpdateHeight();
		}

		private void UpdateHeight()
		{
			Height = TitleHeight + (expanded ? items.Count * ItemHeight : 0);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var owner = Owner;
			if (owner == null)
			{
				return;
			}

			var graphics = e.Graphics;
			var titleBounds = new Rectangle(0, 0, Width, TitleHeight);
			using (var brush = new SolidBrush(owner.DefaultTitleBackColor))
			{
				graphics.FillRectangle(brush, titleBounds);
			}

			var textLeft = owner.DefaultTitleImageHorizontalMargin;
			var stateImage = expanded ? owner.TabExpandedImage : owner.TabCollapsedImage;
			if (stateImage != null)
			{
				graphics.DrawImage(stateImage, textLeft, (titleBounds.Height - stateImage.Height) / 2, stateImage.Width, stateImage.Height);
				textLeft += stateImage.Width + owner.DefaultTitleImageHorizontalMargin;
			}

			TextRenderer.DrawText(graphics, Text, owner.DefaultTitleFont, new Rectangle(textLeft, 0, Width - textLeft, titleBounds.Height), owner.DefaultTitleForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);

			if (!expanded)
			{
				return;
			}

			for (var i = 0; i < items.Count; i++)
			{
				PaintItem(graphics, owner, i);
			}
		}

		private void PaintItem(Graphics graphics, Accordion owner, int index)
		{
			var item = items[index];
			var bounds = GetItemBounds(index);
			var backColor = owner.SelectedItem == item ? SystemColors.Highlight : index == mouseOverIndex ? owner.DefaultItemMouseOverColor : owner.BackColor;
			var foreColor = owner.SelectedItem == item ? SystemColors.HighlightText : owner.DefaultItemForeColor;
			using (var brush = new SolidBrush(backColor))
			{
				graphics.FillRectangle(brush, bounds);
			}

			var imageSize = owner.DefaultItemImageSize;
			var left = bounds.Left + owner.DefaultItemImageHorizontalMargin;
			if (item.Image != null)
			{
				graphics.DrawImage(item.Image, new Rectangle(left, bounds.Top + (bounds.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height));
			}

			left += imageSize.Width + owner.DefaultItemImageHorizontalMargin;
			var buttons = item.ItemButtons ?? new AccordionItemButton[0];
			for (var b = 0; b < buttons.Length; b++)
			{
				if (buttons[b] != null && buttons[b].Image != null)
				{
					graphics.DrawImage(buttons[b].Image, GetButtonBounds(index, b));
				}
			}

			var textRight = buttons.Length > 0 ? GetButtonBounds(index, buttons.Length - 1).Left : bounds.Right;
			TextRenderer.DrawText(graphics, item.Text, owner.DefaultItemFont, new Rectangle(left, bounds.Top, textRight - left, bounds.Height), foreColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}

		private Rectangle GetItemBounds(int index)
		{
			return new Rectangle(0, TitleHeight + index * ItemHeight, Width, ItemHeight);
		}

		/// <summary>
		/// Item buttons sit at the right of their row, the first one rightmost.
		/// </summary>
		private Rectangle GetButtonBounds(int itemIndex, int buttonIndex)
		{
			var bounds = GetItemBounds(itemIndex);
			var size = Owner != null ? Owner.DefaultItemImageSize : new Size(16, 16);
			var margin = Owner != null ? Owner.DefaultItemImageHorizontalMargin : 2;
			var left = bounds.Right - (buttonIndex + 1) * (size.Width + margin);
			return new Rectangle(left, bounds.Top + (bounds.Height - size.Height) / 2, size.Width, size.Height);
		}

		private int GetItemIndexAt(Point location)
		{
			if (!expanded || location.Y < TitleHeight)
			{
				return -1;
			}

			var index = (location.Y - TitleHeight) / ItemHeight;
			return index < items.Count ? index : -1;
		}

		[CanBeNull]
		private AccordionItemButton GetButtonAt(int itemIndex, Point location)
		{
			var buttons = items[itemIndex].ItemButtons;
			if (buttons == null)
			{
				return null;
			}

			for (var b = 0; b < buttons.Length; b++)
			{
				if (buttons[b] != null && GetButtonBounds(itemIndex, b).Contains(location))
				{
					return buttons[b];
				}
			}

			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			var index = GetItemIndexAt(e.Location);
			pressedItem = index >= 0 ? items[index] : null;
			pressedLocation = e.Location;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			pressedItem = null;
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button != MouseButtons.Left)
			{
				return;
			}

			if (e.Y < TitleHeight)
			{
				Expanded = !Expanded;
				return;
			}

			var index = GetItemIndexAt(e.Location);
			if (index < 0)
			{
				return;
			}

			var item = items[index];
			var button = GetButtonAt(index, e.Location);
			if (button != null)
			{
				OnItemClicked(new AccordionItemEventArgs(item, button.Tag));
				return;
			}

			if (Owner != null)
			{
				Owner.SelectedItem = item;
			}

			OnItemClicked(new AccordionItemEventArgs(item));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			var index = GetItemIndexAt(e.Location);

			// Dragging an item that carries drag data starts a drag in the accordion's format.
			if (e.Button == MouseButtons.Left && pressedItem != null && pressedItem.DragDropData != null)
			{
				var dragSize = SystemInformation.DragSize;
				var dragBounds = new Rectangle(pressedLocation.X - dragSize.Width / 2, pressedLocation.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height);
				if (!dragBounds.Contains(e.Location))
				{
					var data = new DataObject(Accordion.DRAG_DROP_DATA_FORMAT, pressedItem.DragDropData);
					pressedItem = null;
					DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);
					return;
				}
			}

			var button = index >= 0 ? GetButtonAt(index, e.Location) : null;
			var text = button != null ? button.Tooltip : null;
			if (text != shownToolTip)
			{
				shownToolTip = text;
				toolTip.SetToolTip(this, text);
			}

			if (index != mouseOverIndex)
			{
				mouseOverIndex = index;
				Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			mouseOverIndex = -1;
			Invalidate();
		}

		protected virtual void OnItemClicked(AccordionItemEventArgs e)
		{
			var handler = ItemClicked;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				toolTip.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
