/*
 * Exercises the Accordion control and the custom message boxes. The accordion fact shows a form
 * and raises OnMouseClick on tabs through Ui.Call, at points derived from DefaultItemHeight and
 * the image margin. It checks selection, ItemClicked arguments, collapsing and relayout as tabs
 * are added, inserted, replaced and removed. The dialog facts arm Ui.WhenDialogShown before the
 * blocking Show, answer the dialog from the handler, and call Ui.ThrowIfFailed afterwards so
 * failed assertions inside the handler reach the test. The mapping fact checks the static helpers
 * that map enums to buttons, indexes, images and sounds.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using lanviTor.Windows;
using Xunit;

namespace Tests.Windows
{
    public class AccordionAndMessageBoxTests
    {
        private static AccordionTab Tab(string title, params AccordionItem[] items)
        {
            return new AccordionTab(title, items);
        }

        [Fact]
        public void AccordionTabsItemsClicksAndSelection()
        {
            using (var form = new Form())
            {
                var accordion = new Accordion { Dock = DockStyle.Fill };
                var clicks = new List<AccordionItemEventArgs>();
                accordion.ItemClicked += (s, e) => clicks.Add(e);
                form.Controls.Add(accordion);
                form.Show();

                var first = new AccordionItem("a", "Alpha");
                var second = new AccordionItem("b", "Beta", itemButtons: new[] { new AccordionItemButton(new Bitmap(16, 16), "Delete", "delete") });
                var tools = Tab("Tools", first, second);
                var other = Tab("Other");
                accordion.Tabs.Add(tools);
                accordion.Tabs.Insert(0, other);
                // Insert at 0 puts other first, and tools is laid out below it.
                Assert.Equal(new[] { other, tools }, accordion.Tabs.ToArray());
                Assert.True(tools.Top > other.Bottom - 1);

                var expandedHeight = tools.Height;
                // other has no items, so its height is a bare title. tools adds one
                // DefaultItemHeight row for each of its two items.
                Assert.Equal(2 * accordion.DefaultItemHeight, expandedHeight - other.Height);

                // A click on an item row selects it and reports it without a button tag.
                var itemY = other.Height + accordion.DefaultItemHeight / 2;
                Ui.Call(tools, "OnMouseClick", Ui.Mouse(20, itemY));
                Assert.Same(first, accordion.SelectedItem);
                Assert.Same(first, clicks.Last().Item);
                Assert.Null(clicks.Last().ItemButtonTag);

                // A click on the item's button reports its tag and leaves the selection.
                var buttonX = tools.Width - accordion.DefaultItemImageHorizontalMargin - 8;
                Ui.Call(tools, "OnMouseClick", Ui.Mouse(buttonX, itemY + accordion.DefaultItemHeight));
                Assert.Same(second, clicks.Last().Item);
                Assert.Equal("delete", clicks.Last().ItemButtonTag);
                Assert.Same(first, accordion.SelectedItem);

                // A click on the title collapses the tab, and the tabs are laid out again.
                Ui.Call(tools, "OnMouseClick", Ui.Mouse(20, 2));
                Assert.False(tools.Expanded);
                Assert.Equal(other.Height, tools.Height);
                // Once the tab is collapsed, the former item area gives no click, so the count
                // stays 2.
                Ui.Call(tools, "OnMouseClick", Ui.Mouse(20, itemY));
                Assert.Equal(2, clicks.Count);

                // Removing the first tab lays the rest out again at once.
                Assert.True(accordion.Tabs.Remove(other));
                Assert.Equal(0, tools.Top);
                // An index past the end is expected not to throw, and the one remaining tab stays.
                accordion.Tabs.RemoveAt(5);
                Assert.Single(accordion.Tabs);

                // A tab set through the indexer is laid out and reports its clicks.
                var gamma = new AccordionItem("c", "Gamma");
                var third = Tab("Third", gamma);
                // Index 1 equals the count here, and the tab is expected to be added after tools.
                accordion.Tabs[1] = third;
                Assert.True(third.Top >= tools.Bottom);
                Ui.Call(third, "OnMouseClick", Ui.Mouse(20, itemY));
                Assert.Same(gamma, clicks.Last().Item);
                // Removing tools moves third up to 0.
                accordion.Tabs.RemoveAt(0);
                Assert.Equal(0, third.Top);
            }
        }

        [Fact]
        public void CustomMessageBoxButtonsDefaultAndAnswer()
        {
            CustomMessageBoxForm shown = null;
            // The handler is armed before Show, because Show blocks until the dialog closes.
            Ui.WhenDialogShown(f =>
            {
                shown = (CustomMessageBoxForm)f;
                Assert.NotNull(shown.Image);
                // Button2 as the default makes No the accept button, and the cancel button returns
                // Cancel.
                Assert.Equal("No", ((Button)f.AcceptButton).Text);
                Assert.Equal(DialogResult.Cancel, ((Button)f.CancelButton).DialogResult);
                Ui.Find<Button>(f, b => b.Text == "Yes").PerformClick();
            });
            // The arguments are message, caption and then title, as the asserts on shown read them
            // back.
            var result = CustomMessageBox.Show("Save changes?", "Closing", "Galrotor", MessageBoxButtons.YesNoCancel, CustomMessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            Ui.ThrowIfFailed();

            Assert.Equal(DialogResult.Yes, result);
            Assert.Equal("Galrotor", shown.Title);
            Assert.Equal("Closing", shown.Caption);
            Assert.Equal("Save changes?", shown.MessageText);
        }

        [Fact]
        public void MessageBoxEnumMappings()
        {
            Assert.Equal(new[] { "Abort", "Retry", "Ignore" }, CustomMessageBox.GetButtonsFromButtonsEnum(MessageBoxButtons.AbortRetryIgnore).Select(b => b.Text));
            // The default button maps to a zero-based index, so Button3 gives 2.
            Assert.Equal(2, CustomMessageBox.GetDefaultButtonIndexFromDefaultButtonEnum(MessageBoxDefaultButton.Button3));
            var image = CustomMessageBox.GetImageFromIconEnum(CustomMessageBoxIcon.Error);
            // Error gives a 128 by 128 image and None gives no image. The MessageBoxIcon overload
            // also maps Warning to an image.
            Assert.Equal(new Size(128, 128), image.Size);
            Assert.Null(CustomMessageBox.GetImageFromIconEnum(CustomMessageBoxIcon.None));
            Assert.NotNull(CustomMessageBox.GetImageFromIconEnum(MessageBoxIcon.Warning));
            // Success0 has no sound, and Fail1 has one.
            Assert.Null(CustomMessageBox.GetSoundFromIconEnum(CustomMessageBoxIcon.Success0));
            Assert.NotNull(CustomMessageBox.GetSoundFromIconEnum(CustomMessageBoxIcon.Fail1));
        }

        [Fact]
        public void ErrorHandlingMessageBoxReportsSendLogs()
        {
            Ui.WhenDialogShown(f =>
            {
                // The only check box carries the given text. Checking it before OK sets sendLogs.
                var box = Ui.Find<CheckBox>(f);
                Assert.Equal("Send logs please", box.Text);
                box.Checked = true;
                ((Button)f.AcceptButton).PerformClick();
            });
            bool sendLogs;
            var result = ErrorHandlingMessageBox.Show("It failed", "Error", "App", out sendLogs, "Send logs please", MessageBoxButtons.OKCancel, CustomMessageBoxIcon.Error);
            Ui.ThrowIfFailed();
            Assert.Equal(DialogResult.OK, result);
            Assert.True(sendLogs);

            Ui.WhenDialogShown(f => ((Button)f.AcceptButton).PerformClick());
            // Called with the defaults and accepted without ticking anything, the box leaves
            // sendLogs false.
            result = ErrorHandlingMessageBox.Show("It failed", "Error", "App", out sendLogs);
            Ui.ThrowIfFailed();
            Assert.Equal(DialogResult.OK, result);
            Assert.False(sendLogs);
        }
    }
}
