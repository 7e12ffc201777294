/*
 * Tests the Param window, which builds its text boxes into static arrays on DataSet and keeps the
 * parameter values and the serial transmit and receive states in static DataSet fields. ShowParam
 * sets the driver type, decimal view and known com_TxState and com_RxState values before showing
 * the window. Each test can then check which state the window set. Entries go through Enter, which
 * sets a box's text and calls its protected OnKeyUp with the Enter key through Ui.Call. The
 * numeric com_TxState values are asserted exactly as the window sets them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galrotor;
using Xunit;

namespace Tests.Galrotor
{
    public class ParamTests
    {
        /// <summary>
        /// Tx 1 and Rx 9 are starting values the window is expected to replace, so any change it
        /// makes shows up in the asserts; DoEvents lets the shown window finish loading.
        /// </summary>
        private static Param ShowParam(byte driverType)
        {
            DataSet.driverType = driverType;
            DataSet.prmView = false;
            DataSet.com_TxState = 1;
            DataSet.com_RxState = 9;
            var param = new Param();
            param.Show();
            Application.DoEvents();
            return param;
        }

        private static void Enter(TextBox box, string text)
        {
            box.Text = text;
            Ui.Call(box, "OnKeyUp", new KeyEventArgs(Keys.Enter));
        }

        [Fact]
        public void ShownWindowBuildsTheBoxesOfTheDriverType()
        {
            using (new WorkingDirectory())
            {
                using (var param = ShowParam(0))
                {
                    // With driver type 0 the boxes are tagged with parameter numbers 9 to 20 (12
                    // boxes) and 21 to 25 (5 boxes), and each label reads "P-n:".
                    Assert.Equal(Enumerable.Range(9, 12), DataSet.tbox_prm9_20.Select(box => (int)box.Tag));
                    Assert.Equal("P-20:", DataSet.lbl_prm9_20[11].Text);
                    Assert.Equal(Enumerable.Range(21, 5), DataSet.tbox_prm21_25.Select(box => (int)box.Tag));
                    Assert.Equal("P-25:", DataSet.lbl_prm21_25[4].Text);
                    Assert.Same(param, DataSet.tbox_prm21_25[0].FindForm());
                    Assert.Equal(5u, DataSet.com_TxState);
                    Assert.Equal(0u, DataSet.com_RxState);
                }

                // Resetting prmNext makes the step to 1 done by the newly shown window observable.
                DataSet.prmNext = 0;
                using (ShowParam(4))
                {
                    // Type 4 adds 75 boxes for 26 to 100 and 45 for 101 to 145.
                    Assert.Equal(Enumerable.Range(26, 75), DataSet.tbox_prm26_100.Select(box => (int)box.Tag));
                    Assert.Equal("P-100:", DataSet.lbl_prm26_100[74].Text);
                    // Index 25 is P-51 and index 15 below is P-116; both labels are expected at
                    // (366, 25).
                    Assert.Equal(new Point(366, 25), DataSet.lbl_prm26_100[25].Location);
                    Assert.Equal(Enumerable.Range(101, 45), DataSet.tbox_prm101_145.Select(box => (int)box.Tag));
                    Assert.Equal("P-145:", DataSet.lbl_prm101_145[44].Text);
                    Assert.Equal(new Point(366, 25), DataSet.lbl_prm101_145[15].Location);
                    Assert.Equal(6u, DataSet.com_TxState);
                    Assert.Equal(1, DataSet.prmNext);
                }
            }
        }

        [Fact]
        public void EnterStoresAValidEntryAndRejectsAnInvalidOne()
        {
            using (new WorkingDirectory())
            using (var param = ShowParam(4))
            {
                // Index 3 of the 9 to 20 group is parameter 12, which is why prmNo becomes 12.
                var box = DataSet.tbox_prm9_20[3];
                Enter(box, "1234");
                Assert.Equal(1234u, DataSet.val9_20[3]);
                Assert.Equal(12, DataSet.prmNo);
                // DrvSet_index depends on the group: 14 for this group and 15 for the 101 to 145
                // group further down.
                Assert.Equal(14, DataSet.DrvSet_index);
                Assert.Equal(Color.Red, box.BackColor);
                Assert.Equal(3u, DataSet.com_TxState);
                Assert.Equal(0u, DataSet.com_RxState);

                // A negative entry is refused like an invalid one.
                DataSet.com_TxState = 1;
                Ui.WhenDialogShown(dialog => dialog.Close());
                Enter(box, "-5");
                Ui.ThrowIfFailed();
                // The stored value stays at the earlier 1234.
                Assert.Equal(1234u, DataSet.val9_20[3]);
                Assert.Equal(1u, DataSet.com_TxState);

                // In hex view, entries are read as hexadecimal.
                Ui.Call(param, "hexView_Click", null, EventArgs.Empty);
                box = DataSet.tbox_prm101_145[2];
                Enter(box, "00ff");
                Assert.Equal(255u, DataSet.val101_145[2]);
                // After Enter the box is rewritten as "FF" without zero padding, unlike the padded
                // text written by the view buttons.
                Assert.Equal("FF", box.Text);
                Assert.Equal(15, DataSet.DrvSet_index);
                Enter(DataSet.tbox_prm26_100[0], "1F");
                Assert.Equal(31u, DataSet.val26_100[0]);

                // Hex view takes no prefix; the message names the problem in the chosen language.
                App.Settings.SelectedLanguage = Language.English;
                DataSet.com_TxState = 1;
                string caption = null;
                Ui.WhenDialogShown(dialog =>
                {
                    caption = dialog.Text;
                    dialog.Close();
                });
                Enter(DataSet.tbox_prm21_25[0], "0x10");
                Ui.ThrowIfFailed();
                Assert.Equal("Data", caption);
                Assert.Equal(1u, DataSet.com_TxState);
                // The refused entry leaves the stored value at its initial 0 and sends nothing.
                Assert.Equal(0u, DataSet.val21_25[0]);
            }
        }

        [Fact]
        public void ViewButtonsRewriteEveryBoxAndReadButtonsRequestParameters()
        {
            using (new WorkingDirectory())
            using (var param = ShowParam(4))
            {
                // One value is set in the last or a chosen slot of each of the four groups so that
                // one call shows how each group is formatted.
                DataSet.val9_20[0] = 255;
                DataSet.val26_100[74] = 255;
                DataSet.val21_25[4] = 255;
                DataSet.val101_145[44] = 255;
                Ui.Call(param, "hexView_Click", null, EventArgs.Empty);
                Assert.True(DataSet.prmView);
                // Hex view pads groups 9 to 20 and 26 to 100 to four digits and groups 21 to 25
                // and 101 to 145 to eight.
                Assert.Equal(new[] { "00FF", "00FF", "000000FF", "000000FF" },
                    new[] { DataSet.tbox_prm9_20[0], DataSet.tbox_prm26_100[74], DataSet.tbox_prm21_25[4], DataSet.tbox_prm101_145[44] }.Select(box => box.Text));
                Ui.Call(param, "decView_Click", null, EventArgs.Empty);
                Assert.False(DataSet.prmView);
                Assert.Equal(new[] { "255", "255", "255", "255" },
                    new[] { DataSet.tbox_prm9_20[0], DataSet.tbox_prm26_100[74], DataSet.tbox_prm21_25[4], DataSet.tbox_prm101_145[44] }.Select(box => box.Text));

                DataSet.prmNext = 0;
                // With driver type 4, readParam32 sets Tx 7 and moves prmNext from 0 to 1.
                Ui.Call(param, "readParam32_button_Click", null, EventArgs.Empty);
                Assert.Equal(7u, DataSet.com_TxState);
                Assert.Equal(1, DataSet.prmNext);
                Ui.Call(param, "reedParam16_button_Click", null, EventArgs.Empty);
                Assert.Equal(6u, DataSet.com_TxState);
                DataSet.driverType = 0;
                // With driver type 0 the same button sets Tx 5, the value that showing the window
                // set for that type.
                Ui.Call(param, "readParam32_button_Click", null, EventArgs.Empty);
                Assert.Equal(5u, DataSet.com_TxState);
            }
        }
    }
}
