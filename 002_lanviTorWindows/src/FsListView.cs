/*
 * A list view that raises HeaderRightClick with the column under the cursor, and keeps linked
 * lists scrolled to the same top row. ScrollWith links lists both ways. After base handling of
 * key, scroll or wheel messages, WndProc copies this list's top item index to each linked list. A
 * static flag stops that copying from echoing between lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using lanviTor.Infrastructure;

namespace lanviTor.Windows
{
	/// <summary>
	/// List view
	/// </summary>
	public class FsListView : ListView
	{
		/// <summary>
		/// Occurs when on column header right clicked.
		/// </summary>
		public event GenericEventHandler<ColumnHeader> HeaderRightClick;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		public bool IsDoubleBuffered
		{
			get { return DoubleBuffered; }
			set { DoubleBuffered = value; }
		}

		public void ScrollWith(IEnumerable<FsListView> others)
		{
			if (others==null) return;
			foreach (var other in others)
			{
				if (other!=null && other!=this)
				{
					scrollWith.Add(other);
					other.scrollWith.Add(this);
				}
			}
		}

		public void ClearScrollWith()
		{
			// The links go both ways, so the other lists let go of this one too.
			foreach (var other in scrollWith)
				other.scrollWith.Remove(this);
			scrollWith.Clear();
		}

		/// <summary>
		/// Static, so it is shared by every instance: while one list is copying its position, no
		/// other list starts copying its own.
		/// </summary>
		private static bool scrolling;
		private readonly HashSet<FsListView> scrollWith = new HashSet<FsListView>();
		protected override void WndProc(ref Message m)
		{
			bool scrollChanged = false;
			switch (m.Msg)
			{
				case 123:// WM_CONTEXTMENU
					{
						if (m.WParam != this.Handle)
						{
							Point pt = this.PointToClient(Cursor.Position);
							int width = 0;
							ColumnHeader clickedColumn = null;
							// Column widths are summed in collection order until they pass the
							// cursor's x. For example, with widths 50 and 80 and x = 100, the
							// second column is chosen; past the last column it stays null.
							foreach (ColumnHeader col in base.Columns)
							{
								width += col.Width;
								if (width > pt.X)
								{
									clickedColumn = col;
									break;
								}
							}
							var handler = HeaderRightClick;
							if (handler != null)
								handler(this, new GenericEventArgs<ColumnHeader>(clickedColumn));
							// Returning here skips base handling of this message.
							return;
						}
						break;
					}
				case 256://WM_KEYDOWN
				case 276://WM_HSCROLL
				case 277://WM_VSCROLL
				case 522://WM_MOUSEWHEEL
					scrollChanged = true;
					break;
			}
			base.WndProc(ref m);
			if (scrollChanged && !scrolling && scrollWith.Count > 0)
			{
				try
				{
					scrolling = true;
					var myTopItem = this.TopItem;
					if (myTopItem != null)
					{
						var myIndex = myTopItem.Index;
						foreach (var otherListView in scrollWith)
						{
							// Lists without a handle, or with fewer items than this index, are
							// left as they are.
							if (otherListView.IsHandleCreated && myIndex < otherListView.Items.Count)
							{
								otherListView.TopItem = otherListView.Items[myIndex];
							}
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Error("FsListView.WndProc error", ex);
				}
				finally
				{
					scrolling = false;
				}
			}
		}
	}
}
