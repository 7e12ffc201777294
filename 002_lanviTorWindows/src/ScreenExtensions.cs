/*
 * Extension that gives a screen's device name with everything from its first null character
 * removed, and an empty string when the screen or its name is null.
 */
using System.Windows.Forms;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows
{
    public static class ScreenExtensions
    {
        /// <summary>
        /// Returns the <seealso cref="Screen.DeviceName"/> cut off at its first null character.
        /// </summary>
        [NotNull]
        public static string GetProperDeviceName(this Screen screen)
        {
            if (screen == null)
            {
                return string.Empty;
            }

            var deviceName = screen.DeviceName;
            if (deviceName == null)
            {
                return string.Empty;
            }

            // For example "ABC\0xyz" becomes "ABC"; a name with no null character is returned
            // unchanged.
            var indexOfNull = deviceName.IndexOf('\0');
            if (indexOfNull >= 0)
            {
                deviceName = deviceName.Substring(0, indexOfNull);
            }

            return deviceName;
        }
    }
}
