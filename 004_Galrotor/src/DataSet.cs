/*
 * Keeps program-wide mutable state in public static fields of one static class, so any code can
 * read or change it without passing references. It groups communication state, parameter numbers,
 * a 4096-byte buffer with parallel 4096-entry integer tables, breakpoint tables, and Windows Forms
 * controls paired with value arrays. Nothing here locks them.
 */
using System.Windows.Forms;

namespace Galrotor
{
    public static class DataSet
    {
        public static byte DrvSet_index = 0;
        public static long set_value;
        /// <summary>
        /// Only com_TxState is initialized to 1; com_RxState takes the default 0.
        /// </summary>
        public static uint com_RxState, com_TxState = 1;
        /// <summary>
        /// Only prmNext is set explicitly; prmNo defaults to 0.
        /// </summary>
        public static byte prmNo, prmNext = 0;
        public static byte driverType = 0;
        public static byte prog_valid;
        public static byte[] arr_int = new byte[8];
        public static byte[] vector = new byte[40];
        public static int line_ix;
        public static string ver_string = "Ver:2.0 (06/2017)";
        public static byte f_int, f_ret;
        public static string komut_kod;
        public static int Scr_Ix;
        public static byte[] Script = new byte[4096];
        /// <summary>
        /// Same length as Script, so an index into Script is also valid here.
        /// </summary>
        public static int[] arr_line_no = new int[4096];
        public static int int_adr;
        public static int prg_ix_buf;
        public static string edStaStripLbl_comSta;
        public static int edStaStripLbl_drvSta, bpIndex, bpIndexOld, prog_ix;
        public static string activeFile;
        public static byte prog_flag = 0;
        public static int prg_ctr = 0, Oldprg_ctr = 0, pgCtr_monitor = 0;
        public static int tmr1Cnt = 0;
        public static string edStaStripLbl_drvFW;
        public static int[] bpEnbLines = new int[4096];
        public static int[] bpPrgCtr = new int[4096];
        /// <summary>
        /// Holds five entries, each 65535, while bpEnbLines and bpPrgCtr are 4096 entries that
        /// start at zero.
        /// </summary>
        public static int[] bpLines = new int[] { 65535, 65535, 65535, 65535, 65535 };
        public static int f_dbgList;
        public static bool f_statReceived = false;
        public static TextBox textBox = new TextBox();

        /// <summary>
        /// Each group's length equals the span of numbers in its name, e.g. 9 to 20 is 12 and 101
        /// to 145 is 45.
        /// </summary>
        public static TextBox[] tbox_prm9_20 = new TextBox[12];
        public static TextBox[] tbox_prm26_100 = new TextBox[75];
        public static TextBox[] tbox_prm21_25 = new TextBox[5];
        public static TextBox[] tbox_prm101_145 = new TextBox[45];
        public static bool prmView = false;
        public static uint[] val9_20 = new uint[12];
        public static uint[] val26_100 = new uint[75];
        public static uint[] val21_25 = new uint[5];
        public static uint[] val101_145 = new uint[45];
        public static Label[] lbl_prm9_20 = new Label[12];
        public static Label[] lbl_prm26_100 = new Label[75];
        public static Label[] lbl_prm21_25 = new Label[5];
        public static Label[] lbl_prm101_145 = new Label[45];
        /// <summary>
        /// Control arrays start with every element null; only textBox, lbl_Temp and lbl_Position
        /// are constructed here.
        /// </summary>
        public static Label[] girisler = new Label[8];
        public static Label[] cikislar = new Label[3];
        public static Label[] analog8 = new Label[2];
        public static Label[] analog10 = new Label[2];
        public static Label lbl_Temp = new Label();
        public static Label lbl_Position = new Label();
        public static int[] dbgVrbList = new int[20];
        public static Label[] vrbVal_label = new Label[20];
        public static ComboBox[] vrb_combo = new ComboBox[20];
        public static void Test()
        {
            
        }
    }
}
