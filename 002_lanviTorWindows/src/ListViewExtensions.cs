/*
 * Extension methods that drive a Windows Forms ListView, partly through Win32 messages.
 * SetVirtualListSizeSafe resizes a virtual list while keeping its top item within range.
 * SetSortIcon sets or clears the header sort arrows on each column. The select and deselect
 * helpers send one item-state message with index -1 so that it reaches every item. Errors in the
 * resize and sort-arrow paths are logged or swallowed rather than thrown.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using lanviTor.Infrastructure;

namespace lanviTor.Windows {
	public static class ListViewExtensions {
		public static void SetVirtualListSizeSafe(this ListView listView, int virtualListSize) {
			if (listView == null) return;

			try {
				// In virtual Details view, shrinking the list below the current top item's index
				// first moves the top to the new last item. For example, with the top at index 50
				// and a new size of 10, the top moves to item 9 before resizing.
				try {
					//http://connect.microsoft.com/VisualStudio/feedback/details/97291/listview-controls-encounter-unhandled-indexoutofrangeexception-under-certain-conditions
					if (listView.VirtualMode && listView.View == System.Windows.Forms.View.Details && virtualListSize > 0 && listView.TopItem != null && listView.TopItem.Index > virtualListSize - 1)
						listView.TopItem = listView.Items[virtualListSize - 1];

				}
				catch (Exception exception) {
					Logger.Warning("ListViewExtensions.SetVirtualListSizeSafe warning1", exception);
				}
				listView.VirtualListSize = virtualListSize;
			}
			catch (Exception exception) {
				Logger.Warning("ListViewExtensions.SetVirtualListSizeSafe warning2", exception);
				// If resizing still throws, the list falls back to being empty.
				listView.VirtualListSize = 0;
			}
		}
		public static ListViewItem SelectedItem(this ListView listView) {
			if (listView.SelectedItems.Count <= 0) return null;
			return listView.SelectedItems[0];
		}
		public static void ScrollToTop(this ListView listView) {
			if (listView.Items.Count == 0) return;
			listView.EnsureVisible(0);
		}
		public static void ScrollToBottom(this ListView listView) {
			if (listView.Items.Count == 0) return;
			listView.EnsureVisible(listView.Items.Count - 1);
		}
		public static void EnsureSelectedItemVisible(this ListView listView) {
			// Scrolls to item 0 first and then to each selected index in turn, so the last
			// selected index is the one left in view.
			if (listView.Items.Count > 0) listView.EnsureVisible(0);
			foreach (int selectedIndex in listView.SelectedIndices) {
				listView.EnsureVisible(selectedIndex);
			}
		}
		public static void SetSortIcon(this ListView listViewControl, int columnIndex, SortOrder order) {
			try {
				// ListView の幅変更する際に、ListViewがハンドルを作っていないことがあるからtry-catch
				IntPtr columnHeader = NativeMethods.SendMessage(listViewControl.Handle, Const.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);

				// Each column's header format is read, its sort bits are changed, and the result
				// is written back, so other format flags are kept.
				for (int columnNumber = 0; columnNumber <= listViewControl.Columns.Count - 1; columnNumber++) {
					IntPtr columnPtr = new IntPtr(columnNumber);
					HDITEM item = new HDITEM {
						mask = HDITEM.Mask.Format
					};

					if (NativeMethods.SendMessage(columnHeader, Const.HDM_GETITEM, columnPtr, ref item) == IntPtr.Zero)
						throw new Win32Exception();

					// Only the column at columnIndex gets an arrow, and only when order is not
					// None. Every other column has both arrow bits cleared.
					if (order != SortOrder.None && columnNumber == columnIndex) {
						switch (order) {
							case SortOrder.Ascending:
								item.fmt &= ~HDITEM.Format.SortDown;
								item.fmt |= HDITEM.Format.SortUp;
								break;

							case SortOrder.Descending:
								item.fmt &= ~HDITEM.Format.SortUp;
								item.fmt |= HDITEM.Format.SortDown;
								break;
						}
					} else
						item.fmt &= ~(HDITEM.Format.SortDown | HDITEM.Format.SortUp);

					if (NativeMethods.SendMessage(columnHeader, Const.HDM_SETITEM, columnPtr, ref item) == IntPtr.Zero)
						throw new Win32Exception();
				}
			} catch { }
		}
		public static void SelectAllItems(this ListView listView) {
			SetItemState(listView, -1, Const.LVIS_SELECTED, Const.LVIS_SELECTED);
		}
		public static void DeselectAllItems(this ListView listView) {
			SetItemState(listView, -1, Const.LVIS_SELECTED, 0);
		}
		/// <summary>
		/// An itemIndex of -1 applies the state to all items. The mask limits the change to the
		/// selected bit, and value turns that bit on or off.
		/// </summary>
		static void SetItemState(this ListView listView, int itemIndex, int mask, int value) {
			LVITEM lvItem = new LVITEM {
				stateMask = mask,
				state = value
			};

			NativeMethods.SendMessageLVItem(listView.Handle, Const.LVM_SETITEMSTATE, itemIndex, ref lvItem);
		}
	}
}
