/*
 * Component that wraps SaveFileDialog for saving bitmaps as PNG, JPEG, BMP or TIFF. The filter
 * index counts from 1 and points into Extensions, which Extension reads and writes. Two static
 * delegates, shared by all instances, give the starting extension before the dialog opens and
 * store the chosen one after OK. When a bitmap is passed and the user confirms, SaveImage writes
 * it and keeps the file name the save routine leaves.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    public class SaveImageDialog : Component
    {
        /// <summary>
        /// Order must match the entries in FILTER, since filter index n selects Extensions[n - 1].
        /// </summary>
        private static readonly string[] Extensions = { "png", "jpg", "bmp", "tif" };
        
        private const string FILTER = "PNG File (*.png)|*.png|JPEG File (*.jpg)|*.jpg|Bitmap File (*.bmp)|*.bmp|Tiff File (*.tif)|*.tif";
        private const int DEFAULT_FILTER_INDEX = 1;

        private readonly SaveFileDialog saveFileDialog;

        public static Func<string> GetExtensionDelegate { get; set; }
        public static Action<string> SetExtensionDelegate { get; set; }

        public string Extension
        {
            get
            {
                try
                {
                    // Filter index 1 gives "png"; an index out of range throws and falls back to
                    // the first entry.
                    return Extensions[FilterIndex - 1];
                }
                catch
                {
                    return Extensions[0];
                }
            }
            set
            {
                // An unknown extension gives IndexOf -1 and so index 0, which the FilterIndex
                // setter ignores, keeping the current choice.
                FilterIndex = Array.IndexOf(Extensions, value) + 1;
            }
        }

        public string Title 
        {
            get { return saveFileDialog.Title; }
            set { saveFileDialog.Title = value; }
        }

        public string InitialDirectory 
        {
            get { return saveFileDialog.InitialDirectory; }
            set { saveFileDialog.InitialDirectory = value; }
        }

        public string FileName 
        {
            get { return saveFileDialog.FileName; }
            set { saveFileDialog.FileName = value; }
        }

        public bool AddExtension
        {
            get { return saveFileDialog.AddExtension; }
            set { saveFileDialog.AddExtension = value; }
        }

        public bool OverwritePrompt 
        {
            get { return saveFileDialog.OverwritePrompt; }
            set { saveFileDialog.OverwritePrompt = value; }
        }

        private int FilterIndex
        {
            get { return saveFileDialog.FilterIndex; }
            set 
            {
                // Only 1 to Extensions.Length, here 1 to 4, is accepted; other values are dropped
                // silently.
                if (value <= 0 || value > Extensions.Length)
                    return;

                saveFileDialog.FilterIndex = value; 
            }
        }
        
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public SaveImageDialog()
        {
            saveFileDialog = new SaveFileDialog { Filter = FILTER };            
            FilterIndex = DEFAULT_FILTER_INDEX;
        }

        public DialogResult ShowDialog(Bitmap bitmap = null) 
        {
            return ShowDialog(null, bitmap);
        }

        public DialogResult ShowDialog(IWin32Window owner, Bitmap bitmap = null)
        {
            // The delegate's extension is applied through the Extension setter, so an unknown
            // value leaves the filter as it was.
            if (GetExtensionDelegate != null)
                Extension = GetExtensionDelegate();

            saveFileDialog.FilterIndex = FilterIndex;
            var result = saveFileDialog.ShowDialog(owner);

            if (result == DialogResult.OK)
            {
                if (SetExtensionDelegate != null)
                    SetExtensionDelegate(Extension);

                if (bitmap != null)
                    SaveImage(bitmap);
            }
            return result;
        }

        public void SaveImage(Bitmap bitmap)
        {
            if (bitmap == null)
                return;

            var fn = FileName;
            // The file name goes by reference, and whatever the save routine leaves in it becomes
            // the dialog's FileName.
            bitmap.SaveWithExtension(ref fn, Extension);
            FileName = fn;
        }

        protected override void Dispose(bool disposing)
        {
            // The wrapped dialog belongs to this component and is disposed only on an explicit
            // dispose.
            if(disposing) saveFileDialog.Dispose();

            base.Dispose(disposing);
        }
    }
}
