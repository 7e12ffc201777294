/*
 * Builds and runs the driver parameters window. When the window is first shown, it lays out
 * numbered label and text-box pairs on the two tabs, stores each control in the shared DataSet
 * arrays, and posts a first read request by writing a command number into DataSet.com_TxState.
 * Pressing Enter in a box goes through a per-range KeyUp wrapper, which records the box and its
 * parameter number in DataSet before textbox_KeyUp parses the entry, queues a SET_VALUE command
 * and caches the value in the matching DataSet.val array. The update buttons post read commands
 * the same way. The two toolbar buttons set DataSet.prmView and rewrite the boxes from the cached
 * values in decimal or hex. The ranges 26–100 and 101–145 are created and rewritten only when
 * DataSet.driverType is 4.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace Galrotor
{
    /// <summary>
    /// Driver parameters panel.
    /// </summary>
    public partial class Param : Form
    {
        public Param()
        {
            // Builds only the tabs, toolbar and update buttons; the parameter boxes are added
            // later by Param_Shown.
            InitializeComponent();
        }

        // Change server Tx state.
        private enum txCmd
        {
            /// <summary>
            /// Members take numbers by position, from IDLE 0 to ASK_PARAMS32 7, and the cast number
            /// is what gets stored in DataSet.com_TxState; SET_VALUE is 3, and inserting or
            /// reordering members changes the numbers written.
            /// </summary>
            IDLE,
            ASK_STATUS,
            SET_OUTPUT,
            SET_VALUE,
            ASK_OP_PARAM,
            ASK_PARAM16_32,
            ASK_PARAMS16,
            ASK_PARAMS32,
        }

        // Server Rx states.
        private enum rxSt
        {
            /// <summary>
            /// IDLE is pinned to 0, which is why the read requests below can write a literal 0 to
            /// com_RxState; the later members follow as 1 to 6.
            /// </summary>
            IDLE = 0,
            READ_DRIVER_STATUS,
            WAIT_ACK,
            READ_OP_PARAM,

            READ_PARAM16_32,
            READ_PARAMS16,         // read group of params16
            READ_PARAMS32,         // read group of params32

        }




        // Fired when user type "ENTER" key to save value to memory.
        private void textbox_KeyUp(object sender, KeyEventArgs e)
        {
            // Is ENTER pressed?
            if (e.KeyValue == (int)Keys.Enter)
            {
                // For HEX number mode.
                if (DataSet.prmView == true)
                {
                    // Hex entry takes hex digits only, so "1a" gives 26 and is shown back as "1A";
                    // a 0x prefix or a value above FFFFFFFF fails to parse and falls to the
                    // message.
                    uint i;

                    if (uint.TryParse(DataSet.textBox.Text, System.Globalization.NumberStyles.HexNumber, null, out i))
                    {
                        DataSet.set_value = (uint)i;
                        // The box is rewritten without padding, so "001A" becomes "1A", unlike the
                        // fixed-width digits that the hex view button writes.
                        DataSet.textBox.Text = i.ToString("X");
                        // Red marks the box whose value was just queued for sending.
                        DataSet.textBox.BackColor = System.Drawing.Color.Red;
                        DataSet.textBox.SelectionStart = 0;
                        // Queues a write and resets the receive state; the value travels in
                        // DataSet.set_value and the target in DataSet.prmNo and DataSet.textBox,
                        // which the KeyUp wrappers must set before calling here.
                        DataSet.com_TxState = (uint)txCmd.SET_VALUE;
                        // The cached copy is updated at once, e.g. prmNo 30 falls in 26–100 and
                        // lands in val26_100[4]; a number outside 9–145 is still queued but cached
                        // nowhere.
                        DataSet.com_RxState = (uint)rxSt.IDLE;

                        // Save data.
                        if (DataSet.prmNo >= 9 && DataSet.prmNo <= 20)

                            DataSet.val9_20[DataSet.prmNo - 9] = (uint)DataSet.set_value;

                        else if (DataSet.prmNo >= 21 && DataSet.prmNo <= 25)

                            DataSet.val21_25[DataSet.prmNo - 21] = (uint)DataSet.set_value;

                        else if (DataSet.prmNo >= 26 && DataSet.prmNo <= 100)

                            DataSet.val26_100[DataSet.prmNo - 26] = (uint)DataSet.set_value;
                        else if (DataSet.prmNo >= 101 && DataSet.prmNo <= 145)

                            DataSet.val101_145[DataSet.prmNo - 101] = (uint)DataSet.set_value;

                    }
                    else
                    {
                        // A rejected entry leaves the box text, its colour and both state fields
                        // unchanged; only the message language follows App.Settings.
                        if (App.Settings.SelectedLanguage == Language.English)
                            MessageBox.Show("Enter valid number!", "Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        else
                            MessageBox.Show("Sayisal giriş yapınız!", "Veri", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // For DECIMAL view mode.
                else
                {
                    // With the default number style, exponents and group separators pass, e.g.
                    // "1e3", or "1,000" in a culture that groups with commas, both store 1000 and
                    // show "1000".
                    double i;
                    // Only entries within the unsigned range are taken; the rest take the error
                    // branch, as in hex view.
                    if (double.TryParse(DataSet.textBox.Text, out i) && i >= 0 && i <= uint.MaxValue)
                    {
                        // Parsing uses the current culture. The entry is rounded as F0 shows it
                        // below, so the box and the driver agree.
                        DataSet.set_value = (uint)Math.Round(i, MidpointRounding.AwayFromZero);

                        DataSet.textBox.Text = i.ToString("F0");
                        DataSet.textBox.BackColor = System.Drawing.Color.Red;
                        DataSet.textBox.SelectionStart = 0;
                        // Same queuing as the hex branch: a write command with the receive state
                        // reset.
                        DataSet.com_TxState = (uint)txCmd.SET_VALUE;
                        DataSet.com_RxState = (uint)rxSt.IDLE;

                        // Save data.
                        if (DataSet.prmNo >= 9 && DataSet.prmNo <= 20)

                            DataSet.val9_20[DataSet.prmNo - 9] = (uint)DataSet.set_value;

                        else if (DataSet.prmNo >= 21 && DataSet.prmNo <= 25)

                            DataSet.val21_25[DataSet.prmNo - 21] = (uint)DataSet.set_value;

                        else if (DataSet.prmNo >= 26 && DataSet.prmNo <= 100)

                            DataSet.val26_100[DataSet.prmNo - 26] = (uint)DataSet.set_value;
                        else if (DataSet.prmNo >= 101 && DataSet.prmNo <= 145)

                            DataSet.val101_145[DataSet.prmNo - 101] = (uint)DataSet.set_value;

                    }
                    else
                    {
                        if (App.Settings.SelectedLanguage == Language.English)
                            MessageBox.Show("Enter valid number!", "Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        else
                            MessageBox.Show("Sayisal giriş yapınız!", "Veri", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
            }
        }

        /// <summary>
        /// Finds by reference which 9–20 box raised the event and makes it the current
        /// DataSet.textBox, so textbox_KeyUp edits that box; this runs on every key release, and
        /// the shared handler ignores all keys but Enter.
        /// </summary>
        private void tbox_prm9_20_KeyUp(object sender, KeyEventArgs e)
        {
            for (uint i = 0; i < DataSet.tbox_prm9_20.Length; i++)
            {
                if (sender.Equals(DataSet.tbox_prm9_20[i]))
                {
                    DataSet.textBox = DataSet.tbox_prm9_20[i];
                    // DrvSet_index is 14 for the boxes on the 16-bit tab and 15 for those on the
                    // 32-bit tab.
                    DataSet.DrvSet_index = 14;
                    // Tag holds the int parameter number set in Param_Shown (9–145), which fits a
                    // byte; prmNo must be set before textbox_KeyUp reads it.
                    byte.TryParse(DataSet.textBox.Tag.ToString(), out DataSet.prmNo);
                    textbox_KeyUp(DataSet.textBox, e);
                    break;
                }
            }
        }

        /// <summary>
        /// Same lookup for the 26–100 boxes; they share DrvSet_index 14 with 9–20 because both sit
        /// on the 16-bit tab.
        /// </summary>
        private void tbox_prm26_100_KeyUp(object sender, KeyEventArgs e)
        {
            for (uint i = 0; i < DataSet.tbox_prm26_100.Length; i++)
            {
                if (sender.Equals(DataSet.tbox_prm26_100[i]))
                {
                    DataSet.textBox = DataSet.tbox_prm26_100[i];
                    DataSet.DrvSet_index = 14;
                    byte.TryParse(DataSet.textBox.Tag.ToString(), out DataSet.prmNo);
                    textbox_KeyUp(DataSet.textBox, e);
                    break;
                }
            }
        }

        /// <summary>
        /// Boxes 21–25 are on the 32-bit tab and use DrvSet_index 15.
        /// </summary>
        private void tbox_prm21_25_KeyUp(object sender, KeyEventArgs e)
        {
            for (uint i = 0; i < DataSet.tbox_prm21_25.Length; i++)
            {
                if (sender.Equals(DataSet.tbox_prm21_25[i]))
                {
                    DataSet.textBox = DataSet.tbox_prm21_25[i];
                    DataSet.DrvSet_index = 15;
                    byte.TryParse(DataSet.textBox.Tag.ToString(), out DataSet.prmNo);
                    textbox_KeyUp(DataSet.textBox, e);
                    break;
                }
            }
        }

        /// <summary>
        /// Same as the 21–25 wrapper, for boxes 101–145, which exist only when driverType is 4.
        /// </summary>
        private void tbox_prm101_145_KeyUp(object sender, KeyEventArgs e)
        {
            for (uint i = 0; i < DataSet.tbox_prm101_145.Length; i++)
            {
                if (sender.Equals(DataSet.tbox_prm101_145[i]))
                {
                    DataSet.textBox = DataSet.tbox_prm101_145[i];
                    DataSet.DrvSet_index = 15;
                    byte.TryParse(DataSet.textBox.Tag.ToString(), out DataSet.prmNo);
                    textbox_KeyUp(DataSet.textBox, e);
                    break;
                }
            }
        }
        // Create labeled TexBoxes.
        private void Param_Shown(object sender, EventArgs e)
        {
            // txb_x is the label width, count the left margin, txb_xPos the text-box width and
            // txb_yPos the number of rows per column in the extra ranges; rows are 26 pixels apart
            // starting at y 25.
            int i, iy, txb_x = 45, count = 10, txb_xPos = 120, txb_yPos = 25;

            // Create prm9_20 Controls.
            for (int k = 0; k < DataSet.lbl_prm9_20.Length; k++)
            {
                Label lbl = new Label();
                TextBox txb = new TextBox();

                // This builds a single column: P-9 at y 25, P-10 at y 51 and so on, with each box
                // 3 pixels right of its 45-wide label, at x 58.
                lbl.Text = "P-" + Convert.ToString(k + 9) + ":";
                lbl.Location = new System.Drawing.Point(count, ((26 * k) + 25));
                lbl.BorderStyle = BorderStyle.Fixed3D;
                lbl.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)162);
                lbl.Size = new System.Drawing.Size(txb_x, 25);
                lbl.TextAlign = ContentAlignment.MiddleRight;


                txb.Font = new Font("Courier New", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)162);
                txb.Location = new Point(count + txb_x + 3, ((26 * k) + 25));
                txb.Size = new System.Drawing.Size(txb_xPos, 25);
                txb.TextAlign = HorizontalAlignment.Right;
                // The KeyUp wrappers read this Tag back into DataSet.prmNo.
                txb.Tag = k + 9;
                txb.WordWrap = false;

                tabPage1.Controls.Add(lbl);
                tabPage1.Controls.Add(txb);

                // Index k holds parameter k+9, the same index the view buttons use for val9_20[k].
                DataSet.lbl_prm9_20[k] = lbl;
                DataSet.tbox_prm9_20[k] = txb;
                DataSet.tbox_prm9_20[k].KeyUp += new System.Windows.Forms.KeyEventHandler(tbox_prm9_20_KeyUp);
            }

            if (DataSet.driverType == 4)
            {
                // Create prm26_100 Controls.
                iy = 1;
                // Columns are 178 pixels wide (10+45+120+3) and start at column 1, to the right of
                // the 9–20 column. i counts rows, and after 25 rows the next column begins. E.g.
                // k=25 gives iy 2 and row 0, so the label sits at x 366, y 25.
                i = 0;
                for (int k = 0; k < DataSet.lbl_prm26_100.Length; k++)
                {
                    Label lbl = new Label();
                    TextBox txb = new TextBox();

                    lbl.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)162);
                    lbl.Text = "P-" + Convert.ToString(k + 26) + ":";
                    lbl.Location = new System.Drawing.Point((((count + txb_x + txb_xPos + 3) * iy) + count), ((26 * (k - ((iy - 1) * txb_yPos))) + 25));
                    lbl.BorderStyle = BorderStyle.Fixed3D;
                    lbl.Size = new System.Drawing.Size(txb_x, 25);
                    lbl.TextAlign = ContentAlignment.MiddleRight;

                    txb.Font = new Font("Courier New", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)162);
                    // The box x adds the label width and the 3-pixel gap, giving 178*iy+58.
                    txb.Location = new Point(((count + txb_x + txb_xPos + 3) * iy) + txb_x + count + 3, ((26 * (k - ((iy - 1) * txb_yPos))) + 25));
                    txb.Size = new System.Drawing.Size(txb_xPos, 25);
                    txb.TextAlign = HorizontalAlignment.Right;
                    txb.Tag = k + 26;
                    txb.WordWrap = false;

                    tabPage1.Controls.Add(lbl);
                    tabPage1.Controls.Add(txb);

                    DataSet.lbl_prm26_100[k] = lbl;
                    DataSet.tbox_prm26_100[k] = txb;
                    DataSet.tbox_prm26_100[k].KeyUp += new System.Windows.Forms.KeyEventHandler(tbox_prm26_100_KeyUp);

                    i++;
                    if (i >= txb_yPos)
                    {
                        i = 0;
                        iy++;
                    }
                }
            }

            // Queues the first read as soon as the 16-bit boxes exist; prmNext is set to 1 only
            // for the grouped ASK_PARAMS16 request.
            if (DataSet.driverType == 4)
            {
                // Read parameters16.
                DataSet.com_RxState = 0;
                DataSet.com_TxState = (uint)txCmd.ASK_PARAMS16;
                DataSet.prmNext = 1;
            }
            else
            {
                // Read parameters.
                DataSet.com_RxState = 0;
                DataSet.com_TxState = (uint)txCmd.ASK_PARAM16_32;
            }




            // Resets the layout values for the 32-bit tab; only txb_yPos differs, so 101–145 wrap
            // after 15 rows instead of 25.
            txb_x = 45; count = 10; txb_xPos = 120; txb_yPos = 15;
            // Create prm21_25 Controls.
            for (int k = 0; k < DataSet.lbl_prm21_25.Length; k++)
            {
                Label lbl = new Label();
                TextBox txb = new TextBox();

                lbl.Text = "P-" + Convert.ToString(k + 21) + ":";
                lbl.Location = new System.Drawing.Point(count, ((26 * k) + 25));
                lbl.BorderStyle = BorderStyle.Fixed3D;
                lbl.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)162);
                lbl.Size = new System.Drawing.Size(txb_x, 25);
                lbl.TextAlign = ContentAlignment.MiddleRight;


                txb.Font = new Font("Courier New", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)162);
                txb.Location = new Point(count + txb_x + 3, ((26 * k) + 25));
                txb.Size = new System.Drawing.Size(txb_xPos, 25);
                txb.TextAlign = HorizontalAlignment.Right;
                txb.Tag = k + 21;
                txb.WordWrap = false;

                tabPage2.Controls.Add(lbl);
                tabPage2.Controls.Add(txb);

                // Index k holds parameter k+21, matching val21_25[k] in the view buttons.
                DataSet.lbl_prm21_25[k] = lbl;
                DataSet.tbox_prm21_25[k] = txb;
                DataSet.tbox_prm21_25[k].KeyUp += new System.Windows.Forms.KeyEventHandler(tbox_prm21_25_KeyUp);
            }

            if (DataSet.driverType == 4)
            {
                // Create prm101_145 Controls.
                iy = 1;
                // With 15 rows per column, k=15 starts column 2 with its label at x 366, y 25, and
                // the last box, k=44, lands in column 3, row 14, at label x 544, y 389.
                i = 0;
                for (int k = 0; k < DataSet.lbl_prm101_145.Length; k++)
                {
                    Label lbl = new Label();
                    TextBox txb = new TextBox();

                    lbl.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)162);
                    lbl.Text = "P-" + Convert.ToString(k + 101) + ":";
                    lbl.Location = new System.Drawing.Point((((count + txb_x + txb_xPos + 3) * iy) + count), ((26 * (k - ((iy - 1) * txb_yPos))) + 25));
                    lbl.BorderStyle = BorderStyle.Fixed3D;
                    lbl.Size = new System.Drawing.Size(txb_x, 25);
                    lbl.TextAlign = ContentAlignment.MiddleRight;

                    txb.Font = new Font("Courier New", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)162);
                    txb.Location = new Point(((count + txb_x + txb_xPos + 3) * iy) + txb_x + count + 3, ((26 * (k - ((iy - 1) * txb_yPos))) + 25));
                    txb.Size = new System.Drawing.Size(txb_xPos, 25);
                    txb.TextAlign = HorizontalAlignment.Right;
                    txb.Tag = k + 101;
                    txb.WordWrap = false;

                    tabPage2.Controls.Add(lbl);
                    tabPage2.Controls.Add(txb);

                    DataSet.lbl_prm101_145[k] = lbl;
                    DataSet.tbox_prm101_145[k] = txb;
                    DataSet.tbox_prm101_145[k].KeyUp += new System.Windows.Forms.KeyEventHandler(tbox_prm101_145_KeyUp);

                    i++;
                    if (i >= txb_yPos)
                    {
                        i = 0;
                        iy++;
                    }
                }
            }

        }

        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// The designer binds this to tab selection, so the body stays even though it is empty.
        /// </summary>
        private void tabControl1_Selected(object sender, TabControlEventArgs e)
        {
        }

        /// <summary>
        /// Re-reads the 16-bit tab. For driver type 4 it sends the grouped ASK_PARAMS16 request
        /// starting from prmNext 1; otherwise it sends the combined ASK_PARAM16_32 request. This is
        /// the same choice made when the window is shown.
        /// </summary>
        private void reedParam16_button_Click(object sender, EventArgs e)
        {
            if (DataSet.driverType == 4)
            {
                DataSet.com_RxState = 0;
                DataSet.com_TxState = (uint)txCmd.ASK_PARAMS16;
                DataSet.prmNext = 1;
            }
            else
            {
                // Read parameters
                DataSet.com_RxState = 0;
                DataSet.com_TxState = (uint)txCmd.ASK_PARAM16_32;
            }
        }

        private void tabPage1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// For driver type 4 asks for the 32-bit group; other types send the same combined request
        /// as the 16-bit button.
        /// </summary>
        private void readParam32_button_Click(object sender, EventArgs e)
        {
            if (DataSet.driverType == 4)
            {
                DataSet.com_RxState = 0;
                DataSet.com_TxState = (uint)txCmd.ASK_PARAMS32;
                DataSet.prmNext = 1;
            }
            else
            {
                // Read parameters
                DataSet.com_RxState = 0;
                DataSet.com_TxState = (uint)txCmd.ASK_PARAM16_32;
            }
        }

        private void decView_Click(object sender, EventArgs e)
        {
            // Decimal mode makes textbox_KeyUp parse entries as numbers; each box is then
            // rewritten from its cached value, so text typed without pressing Enter is replaced.
            DataSet.prmView = false;

            // Controller DRIVER
            for (int i = 0; i < DataSet.tbox_prm9_20.Length; i++)
            {
                DataSet.tbox_prm9_20[i].Text = Convert.ToString(DataSet.val9_20[i]);
            }

            // The 26–100 and 101–145 boxes are touched only under the same driverType condition
            // that created them.
            if (DataSet.driverType == 4)
            {
                for (int i = 0; i < DataSet.tbox_prm26_100.Length; i++)
                {
                    DataSet.tbox_prm26_100[i].Text = Convert.ToString(DataSet.val26_100[i]);
                }

                for (int i = 0; i < DataSet.tbox_prm101_145.Length; i++)
                {
                    DataSet.tbox_prm101_145[i].Text = Convert.ToString(DataSet.val101_145[i]);
                }
            }

            for (int i = 0; i < DataSet.tbox_prm21_25.Length; i++)
            {
                DataSet.tbox_prm21_25[i].Text = Convert.ToString(DataSet.val21_25[i]);
            }
        }

        private void hexView_Click(object sender, EventArgs e)
        {
            // Hex mode is the flag textbox_KeyUp checks to pick its hex parser.
            DataSet.prmView = true;

            // Controller DRIVER
            for (int i = 0; i < DataSet.tbox_prm9_20.Length; i++)
            {
                // Four digits for 9–20 and 26–100, eight for 21–25 and 101–145; these are minimum
                // widths, so a value such as 0x12345 still prints in full as "12345" under X4.
                DataSet.tbox_prm9_20[i].Text = DataSet.val9_20[i].ToString("X4");
            }

            if (DataSet.driverType == 4)
            {
                for (int i = 0; i < DataSet.tbox_prm26_100.Length; i++)
                {
                    DataSet.tbox_prm26_100[i].Text = DataSet.val26_100[i].ToString("X04");
                }

                for (int i = 0; i < DataSet.tbox_prm101_145.Length; i++)
                {
                    DataSet.tbox_prm101_145[i].Text = DataSet.val101_145[i].ToString("X08");
                }
            }

            for (int i = 0; i < DataSet.tbox_prm21_25.Length; i++)
            {
                DataSet.tbox_prm21_25[i].Text = DataSet.val21_25[i].ToString("X08");
            }
        }
    }
}
