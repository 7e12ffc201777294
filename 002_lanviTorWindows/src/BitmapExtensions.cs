using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace lanviTor.Windows
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// Gives fileName the extension (png, jpg, bmp or tif; others save as png), writes the new
        /// name back and saves the bitmap in that format.
        /// </summary>
        public static void SaveWithExtension(this Bitmap bitmap, ref string fileName, string extension)
        {
            fileName = Path.ChangeExtension(fileName, extension);
            bitmap.Save(fileName, GetImageFormat(extension));
        }

        private static ImageFormat GetImageFormat(string extension)
        {
            switch ((extension ?? string.Empty).ToLowerInvariant())
            {
                case "jpg":
                    return ImageFormat.Jpeg;
                case "bmp":
                    return ImageFormat.Bmp;
                case "tif":
                    return ImageFormat.Tiff;
                default:
                    return ImageFormat.Png;
            }
        }
    }
}
