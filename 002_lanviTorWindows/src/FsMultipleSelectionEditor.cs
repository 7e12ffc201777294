/*
 * Abstract drop-down editor that lets the user tick several strings and returns them joined into
 * one string. A subclass supplies the full item list and the ones already ticked through GetItems.
 * EditValue refills one shared CheckedListBox and shows it in the grid's drop-down. The separator
 * defaults to Environment.NewLine.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace lanviTor.Windows
{
    public abstract class FsMultipleSelectionEditor: UITypeEditor
    {
        private readonly string checkedItemsSeparator;
        /// <summary>
        /// One list box lives as long as the editor and is cleared before each edit, so earlier
        /// items never remain.
        /// </summary>
        private readonly CheckedListBox listBox;

        protected FsMultipleSelectionEditor(string checkedItemsSeparator = null)
        {
            this.checkedItemsSeparator = checkedItemsSeparator ?? Environment.NewLine;

            listBox = new CheckedListBox();
            listBox.BorderStyle = BorderStyle.None;
            listBox.CheckOnClick = true;
        }

        protected abstract void GetItems(System.ComponentModel.ITypeDescriptorContext context, out string[] items, out string[] checkedItems);

        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Returns null, not the incoming value, when there is no context, provider or editor
            // service.
            if (context == null || provider == null)
                return null;

            var service = provider.GetService(typeof (IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null)
                return null;

            listBox.Items.Clear();

            string[] items, checkedItems;
            GetItems(context, out items, out checkedItems);

            foreach (var item in items)
            {
                listBox.Items.Add(item);

                // Matching uses string equality, so an item repeated in items is ticked each time
                // it appears.
                if (checkedItems.Contains(item))
                {
                    listBox.SetItemChecked(listBox.Items.Count - 1, true);
                }
            }

            service.DropDownControl(listBox);
            // Checked items are joined in list order: with items a, b, c and a and c ticked, the
            // default separator gives a, a newline, then c.
            return String.Join(checkedItemsSeparator, listBox.CheckedItems.OfType<string>());
        }
    }
}
