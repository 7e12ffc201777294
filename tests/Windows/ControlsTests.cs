/*
 * Exercises the custom WinForms controls and control extensions from lanviTor.Windows by driving
 * them directly. The tests use value setters, protected handlers fed with built event arguments,
 * and shown forms where layout or window handles matter. Each test builds its controls inside
 * using blocks so they are disposed at the end. Each then asserts what can be observed: values,
 * text, colours, bounds and selected indexes. RecordingEditor, a multi-line editor subclass
 * declared here, is exercised by the multi-line editor test in ExtensionsTests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using lanviTor.Infrastructure;
using lanviTor.Windows;
using Xunit;

namespace Tests.Windows
{
    public class ControlsTests
    {
        [Fact]
        public void NumericTextBoxBoundsRoundingRejectionAndEmptyValues()
        {
            // The culture is fixed to invariant so "." is the decimal separator and text
            // assertions such as "3.142" hold on any machine.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            using (var box = new NumericTextBox())
            {
                // Every ValueRejected argument is kept, so the latest reason, attempted value and
                // Corrected flag can be checked after each assignment.
                var rejections = new List<NumericTextBoxValueRejectedEventArgs>();
                var changes = 0;
                box.ValueRejected += (s, e) => rejections.Add(e);
                box.ValueChanged += (s, e) => changes++;
                box.SetAsDouble();
                box.MinValue = -5;
                box.MaxValue = 10;

                // SetAsDouble leaves three decimal digits here, so 3.14159 is rounded to 3.142 and
                // the rejection is reported as corrected.
                box.Value = 3.14159;
                Assert.Equal(3.142, box.Value);
                Assert.Equal("3.142", box.Text);
                Assert.Equal(NumericTextBoxValueRejectionReason.MoreDecimalDigitsThanAllowed, rejections.Last().Reason);
                Assert.True(rejections.Last().Corrected);

                // 20 exceeds MaxValue 10 and is clamped to 10, while the event still carries the
                // attempted 20.
                box.Value = 20;
                Assert.Equal(10, box.Value);
                Assert.Equal(NumericTextBoxValueRejectionReason.GreaterThanMaxValue, rejections.Last().Reason);
                Assert.Equal(20, rejections.Last().Value);

                // With correction off, the out-of-range -9 is refused outright: the value stays at
                // the previous 10 and Corrected is false.
                box.CorrectValuesInInvalidRange = false;
                box.Value = -9;
                Assert.Equal(10, box.Value);
                Assert.Equal(NumericTextBoxValueRejectionReason.LessThanMinValue, rejections.Last().Reason);
                Assert.False(rejections.Last().Corrected);

                // While empty values are not allowed, clearing the text yields 0, which lies
                // within -5..10.
                box.Text = "";
                Assert.Equal(0, box.Value);
                box.AllowEmptyValue = true;
                // Once AllowEmptyValue is on, whitespace-only text counts as empty, so Value
                // becomes null.
                box.Text = " ";
                Assert.Null(box.Value);
                Assert.True(box.IsEmpty);
                // Disallowing empty values again replaces the null with MinValue -5, which
                // Int32Value also reports.
                box.AllowEmptyValue = false;
                Assert.Equal(-5, box.Value);
                Assert.Equal(-5, box.Int32Value);
                // The value took at least 3.142, 10, 0, null and -5 above; the check only asks for
                // four raises.
                Assert.True(changes >= 4);

                // With ShowAllDecimalDigits off, trailing zeros are not padded, so 2.5 shows as
                // "2.5" rather than "2.500".
                box.ShowAllDecimalDigits = false;
                box.Value = 2.5;
                Assert.Equal("2.5", box.Text);
                // Raising MinValue above the current 2.5 pulls the value up to 3.
                box.MinValue = 3;
                Assert.Equal(3, box.Value);
                // A MaxValue below the current MinValue 3 drags MinValue down to 1, keeping
                // MinValue no greater than MaxValue.
                box.MaxValue = 1;
                Assert.Equal(1, box.MinValue);
            }
        }

        [Fact]
        public void NumericTextBoxFiltersKeysAndCommitsOnEnter()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            using (var box = new NumericTextBox())
            {
                // As a non-negative integer box, digits and backspace pass, while letters, '-' and
                // '.' are marked handled and so swallowed.
                box.SetAsNonNegativeInt32();
                // Returns whether the box marked the key press handled, which means the character
                // was refused.
                Func<char, bool> handled = c =>
                {
                    var e = new KeyPressEventArgs(c);
                    Ui.Call(box, "OnKeyPress", e);
                    return e.Handled;
                };
                // The whole text is selected, so each typed character would replace it rather than
                // be judged against existing content.
                box.SelectAll();
                Assert.False(handled('7'));
                Assert.True(handled('a'));
                Assert.True(handled('-'));
                Assert.True(handled('.'));
                Assert.False(handled('\b'));

                // A double box accepts a sign and a decimal point while the selection covers the
                // whole text.
                box.SetAsDouble();
                box.SelectAll();
                Assert.False(handled('-'));
                Assert.False(handled('.'));
                // With the caret at the end and nothing selected, '.' is refused, unlike when the
                // whole text was selected.
                box.Select(box.Text.Length, 0);
                Assert.True(handled('.'));

                // Enter commits whatever the text holds.
                ((TextBox)box).Text = "042.5";
                // Enter is not swallowed, yet it commits the text: "042.5" becomes 42.5 and is
                // redisplayed with three decimals as "42.500".
                Assert.False(handled('\r'));
                Assert.Equal(42.5, box.Value);
                Assert.Equal("42.500", box.Text);
            }
        }

        [Fact]
        public void FilterTextBoxColoursWhileFiltering()
        {
            using (var box = new FsFilterTextBox())
            {
                // The default back colour is saved so the test can check it returns once the
                // filter text is blank.
                var normal = box.BackColor;
                // Any non-blank text turns the box cyan; whitespace-only text counts as no filter
                // and restores the saved colour.
                box.Text = "abc";
                Assert.Equal(Color.Cyan, box.BackColor);
                box.Text = "  ";
                Assert.Equal(normal, box.BackColor);
                Assert.Equal("Enter text to filter", box.CueText);
            }
        }

        [Fact]
        public void ComboBoxKeysAndEnums()
        {
            using (var combo = new ComboBox())
            {
                // Each item pairs a key with display text; with nothing selected, GetSelectedKey
                // returns 0, the default of int.
                combo.Items.AddKeyValue(10, "ten");
                combo.Items.AddKeyValue(20, "twenty");
                Assert.Equal(0, combo.GetSelectedKey<int>());
                // Selecting by key picks the matching item, and the combo's text becomes that
                // item's display text.
                combo.SetSelectedKey(20);
                Assert.Equal(20, combo.GetSelectedKey<int>());
                Assert.Equal("twenty", combo.Text);

                combo.Items.Clear();
                // Without a display text the entry shows the enum member name, which the match on
                // "Monday" below relies on; Friday is shown as "Fri".
                combo.Items.AddEnum(DayOfWeek.Monday);
                combo.Items.AddEnum(DayOfWeek.Friday, "Fri");
                combo.SetSelectedEnum(DayOfWeek.Friday);
                Assert.Equal(DayOfWeek.Friday, combo.GetSelectedEnum<DayOfWeek>());
                Assert.Equal("Fri", combo.Text);
                // int is not an enum type, so reading the selection as one throws
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => combo.GetSelectedEnum<int>());
                // Enum entries are found here through the ComboBoxItem<int> type, by their display
                // value.
                combo.SetSelectedItem<ComboBoxItem<int>>(i => i.DisplayValue == "Monday");
                Assert.Equal(DayOfWeek.Monday, combo.GetSelectedEnum<DayOfWeek>());
            }
        }

        [Fact]
        public void DragAndEdgeResizeStayWithinTheParent()
        {
            using (var parent = new Panel { Size = new Size(200, 200) })
            {
                // The 40×40 child starts at (50,50) inside the 200×200 parent.
                var child = new Panel { Bounds = new Rectangle(50, 50, 40, 40) };
                parent.Controls.Add(child);
                child.SetResizableDraggable();

                // Drag: every second move is applied, and the control stays inside the parent.
                Ui.Call(child, "OnMouseMove", Ui.Mouse(20, 20, MouseButtons.None));
                // The move with no button held only updates the cursor; the press at (20,20)
                // starts the drag from that point.
                Ui.Call(child, "OnMouseDown", Ui.Mouse(20, 20));
                // Moving the pointer by (10,5) moves the child from (50,50) to (60,55).
                Ui.Call(child, "OnMouseMove", Ui.Mouse(30, 25));
                Ui.Call(child, "OnMouseMove", Ui.Mouse(30, 25));
                Assert.Equal(new Point(60, 55), child.Location);
                // A pointer at x=500 would push the child past the parent's right edge, so the
                // child stops at 200 − 40 = 160.
                Ui.Call(child, "OnMouseMove", Ui.Mouse(500, 20));
                Ui.Call(child, "OnMouseMove", Ui.Mouse(500, 20));
                Assert.Equal(160, child.Left);
                Ui.Call(child, "OnMouseUp", Ui.Mouse(0, 0));

                // Resize from the right edge.
                child.Location = new Point(10, 10);
                Ui.Call(child, "OnMouseMove", Ui.Mouse(39, 20, MouseButtons.None));
                Assert.Equal(Cursors.SizeWE, child.Cursor);
                // Dragging the right edge 10 pixels, from 39 to 49, widens the child from 40 to
                // 50.
                Ui.Call(child, "OnMouseDown", Ui.Mouse(39, 20));
                Ui.Call(child, "OnMouseMove", Ui.Mouse(49, 20));
                Ui.Call(child, "OnMouseMove", Ui.Mouse(49, 20));
                Assert.Equal(50, child.Width);
                Ui.Call(child, "OnMouseUp", Ui.Mouse(0, 0));

                // A maximum width alone leaves the height free: resize from the bottom edge.
                child.MaximumSize = new Size(100, 0);
                // The height is still 40, so y=39 is on the bottom edge, while x=20 is away from
                // the now 50-wide right edge.
                Ui.Call(child, "OnMouseMove", Ui.Mouse(20, 39, MouseButtons.None));
                Ui.Call(child, "OnMouseDown", Ui.Mouse(20, 39));
                // The 10-pixel drag grows the height from 40 to 50, even though a maximum width is
                // set.
                Ui.Call(child, "OnMouseMove", Ui.Mouse(20, 49));
                Ui.Call(child, "OnMouseMove", Ui.Mouse(20, 49));
                Assert.Equal(50, child.Height);
                Ui.Call(child, "OnMouseUp", Ui.Mouse(0, 0));

                // With dragging and resizing both off, the same press-and-move sequence leaves the
                // location at (10,10).
                child.SetResizableDraggable(false, false);
                Ui.Call(child, "OnMouseDown", Ui.Mouse(20, 20));
                Ui.Call(child, "OnMouseMove", Ui.Mouse(40, 40));
                Ui.Call(child, "OnMouseMove", Ui.Mouse(40, 40));
                Assert.Equal(new Point(10, 10), child.Location);
            }
        }

        [Fact]
        public void ControlCollectionAndCentringHelpers()
        {
            // The odd width of 101 makes the integer halving in centring visible.
            using (var parent = new Panel { Size = new Size(101, 60) })
            {
                var child = new Button { Size = new Size(50, 20) };
                parent.Controls.AddRange(new List<Control> { child, new Label() });
                Assert.Equal(2, parent.Controls.Count);
                // Centring the 50×20 button gives (101−50)/2 = 25 and (60−20)/2 = 20.
                child.AlignCenter();
                Assert.Equal(new Point(25, 20), child.Location);
                child.Size = new Size(200, 20);
                // The 200-wide button is wider than the 101-wide panel, so centring arithmetic
                // gives (101−200)/2 = −49; with true, the assertion expects Left 0.
                child.AlignCenter(true);
                Assert.Equal(0, child.Left);
                // Without an enclosing form GetFormText gives an empty string; once the panel is
                // on a form, it returns that form's text.
                Assert.Equal(string.Empty, child.GetFormText());
                using (var form = new Form { Text = "Owner" })
                {
                    form.Controls.Add(parent);
                    Assert.Equal("Owner", child.GetFormText());
                }
            }
        }

        /// <summary>
        /// A multi-line editor whose validation is driven by the multi-line editor test in
        /// ExtensionsTests.
        /// </summary>
        public class RecordingEditor : lanviTor.Windows.FsMultiLineTextEditor
        {
            protected override DialogResult ValidateDisplayString(System.ComponentModel.ITypeDescriptorContext context, ref string result)
            {
                // Text containing "bad" returns Retry and leaves result untouched; other text is
                // trimmed in place through the ref parameter before OK.
                if (result.Contains("bad"))
                    return DialogResult.Retry;
                result = result.Trim();
                return DialogResult.OK;
            }
        }

        [Fact]
        public void WizardPagesChangeOnlyThroughItsButtons()
        {
            using (var form = new Form())
            {
                var wizard = new WizardTabControl { Dock = DockStyle.Fill };
                wizard.TabPages.Add(new TabPage("one"));
                wizard.TabPages.Add(new TabPage("two"));
                form.Controls.Add(wizard);
                // The form is shown so the later height change resizes the wizard docked to fill
                // it.
                form.Show();
                // Buttons 60×20 are placed at (5,5) and (100,5) on the pages, in the form's font.
                wizard.AddPrevNextButtons(new Size(60, 20), new Point(5, 5), new Point(100, 5), form.Font);

                // Setting SelectedIndex directly is undone, and the wizard stays on page 0.
                wizard.SelectedIndex = 1;
                Assert.Equal(0, wizard.SelectedIndex);

                var valid = false;
                // The page-valid callback reads the local flag, so Next is refused while the flag
                // is false and accepted once it is true.
                wizard.IsCurrentPageValid = () => valid;
                var next = Ui.Find<Button>(wizard.TabPages[0], b => b.Text == "Next");
                next.PerformClick();
                Assert.Equal(0, wizard.SelectedIndex);
                valid = true;
                next.PerformClick();
                Assert.Equal(1, wizard.SelectedIndex);
                // The last page has no Next button.
                Assert.Null(Ui.Find<Button>(wizard.TabPages[1], b => b.Text == "Next"));
                // Previous stays at the bottom with Next when the form grows.
                var previous = Ui.Find<Button>(wizard.TabPages[1], b => b.Text == "Previous");
                var top = previous.Top;
                form.Height += 40;
                Assert.Equal(top + 40, previous.Top);
                // Previous returns to page 0, and CanChangePage is false again after the click.
                previous.PerformClick();
                Assert.Equal(0, wizard.SelectedIndex);
                Assert.False(wizard.CanChangePage);
            }
        }

        [Fact]
        public void ListViewsLinkedByScrollWithFollowEachOther()
        {
            using (var form = new Form { Size = new Size(300, 200) })
            {
                // Three 90-wide detail lists are docked left; the third gets only 10 rows, the
                // others 100.
                var lists = Enumerable.Range(0, 3).Select(n => new FsListView { View = View.Details, Dock = DockStyle.Left, Width = 90 }).ToArray();
                for (int n = 0; n < lists.Length; n++)
                {
                    lists[n].Columns.Add("row", 60);
                    for (int i = 0; i < (n == 2 ? 10 : 100); i++)
                        lists[n].Items.Add(i.ToString());
                    form.Controls.Add(lists[n]);
                }
                form.Show();
                // The lists given to ScrollWith include the first list itself and a null entry,
                // and the call accepts both.
                lists[0].ScrollWith(new[] { lists[1], lists[2], lists[0], null });

                // The second list scrolls by the wheel; the first follows, the short third keeps its place.
                lists[1].TopItem = lists[1].Items[40];
                Ui.Call(lists[1], "WndProc", Message.Create(lists[1].Handle, 522, IntPtr.Zero, IntPtr.Zero));
                // The first list follows to row 40, while the third, having only 10 rows, stays at
                // its top row 0.
                Assert.Equal(40, lists[1].TopItem.Index);
                Assert.Equal(40, lists[0].TopItem.Index);
                Assert.Equal(0, lists[2].TopItem.Index);

                // After ClearScrollWith, scrolling the first list no longer reaches the second,
                // which keeps row 40 while the first moves to 60.
                lists[0].ClearScrollWith();
                lists[0].TopItem = lists[0].Items[60];
                Ui.Call(lists[0], "WndProc", Message.Create(lists[0].Handle, 277, IntPtr.Zero, IntPtr.Zero));
                Assert.Equal(40, lists[1].TopItem.Index);
            }
        }
    }
}
