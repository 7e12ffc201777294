/*
 * Sorts ListView rows by the tag or text of one sub-item column, and can serve through generic,
 * object or non-generic comparer interfaces. The object overload casts and forwards to the typed
 * Compare, which screens out unusable input before calling the overridable DoCompare.
 * SortColumnIndex and SortOrder are read on every comparison, so changing them before the next
 * sort changes the ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows
{
    public class ListViewItemComparer : IComparer<ListViewItem>, IComparer<object>, IComparer
    {
        public int SortColumnIndex { get; set; }
        public SortOrder SortOrder { get; set; }

        public ListViewItemComparer(int initialSortColumnIndex, SortOrder initialSortOrder)
        {
            SortColumnIndex = initialSortColumnIndex;
            SortOrder = initialSortOrder;
        }

        public int Compare(object x, object y)
        {
            return Compare(x as ListViewItem, y as ListViewItem);
        }

        public int Compare(ListViewItem x, ListViewItem y)
        {
            // Null items, no sort order, or a column index that is missing from either row make
            // the pair count as equal instead of throwing.
            if (x == null || y == null || SortOrder == SortOrder.None || SortColumnIndex < 0 || SortColumnIndex >= x.SubItems.Count || SortColumnIndex >= y.SubItems.Count)
            {
                return 0;
            }
            else
            {
                try
                {
                    return DoCompare(x, y);
                }
                catch
                {
                    return 0;
                }
            }
        }

        protected virtual int DoCompare([NotNull] ListViewItem x, [NotNull] ListViewItem y)
        {
            int result;
            var i1 = x.SubItems[SortColumnIndex];
            var i2 = y.SubItems[SortColumnIndex];

            // When both cells hold the same comparer instance as their tag, that comparer compares
            // their texts.
            if (i1.Tag is IComparer && object.ReferenceEquals(i1.Tag, i2.Tag))
            {
                result = ((IComparer)i1.Tag).Compare(i1.Text, i2.Text);
            }
            else
            {
                var ox = i1.Tag ?? i1.Text ?? string.Empty;
                var oy = i2.Tag ?? i2.Text ?? string.Empty;

                // Differing or non-comparable types fall back to comparing strings, and empty
                // strings go after everything else.
                if (ox.GetType() != oy.GetType() || !(ox is IComparable))
                {
                    var isXNullOrEmpty = ox is string && ox.ToString().Length == 0;
                    var isYNullOrEmpty = oy is string && oy.ToString().Length == 0;
                    if (isXNullOrEmpty)
                    {
                        if (isYNullOrEmpty)
                            return 0;
                    }
                    // These early returns skip the descending negation below, so empty cells stay
                    // last in either order: for example, "" against "a" gives 1 both ways.
                    if (isXNullOrEmpty)
                        return 1;
                    if (isYNullOrEmpty)
                        return -1;

                    ox = ox.ToString();
                    oy = oy.ToString();
                }

                result = ((IComparable)ox).CompareTo(oy);
            }

            if (SortOrder == SortOrder.Descending)
                result *= -1;

            return result;
        }

        public void InvertSortOrder()
        {
            // None has no case here, so it stays None.
            switch (SortOrder)
            {
                case SortOrder.Ascending:
                    SortOrder = SortOrder.Descending;
                    break;
                case SortOrder.Descending:
                    SortOrder = SortOrder.Ascending;
                    break;
            }
        }
    }
}
