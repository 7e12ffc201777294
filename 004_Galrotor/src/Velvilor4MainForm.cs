/*
 * Holds the user's settings: serial port, language, open and recent files, and editor font, tab
 * and zoom values. The recent-files methods act on App.Settings rather than on the instance they
 * are called on. They keep the list ordered from oldest to newest and call App.SaveSettings after
 * each change.
 */
using System;
using System.Collections.Generic;
using lanviTor.Infrastructure;

namespace Galrotor
{
    public class VelvilorSettings
    {
        #region General...

        public string ComPort = "COM1";
        /// <summary>
        /// Left unset, this defaults to Turkish, the enum's zero value.
        /// </summary>
        public Language SelectedLanguage;
        public string ActiveFile;
        public List<string> OpenFiles = new List<string>();
        public List<string> RecentFiles = new List<string>();
        /// <summary>
        /// Cap for RecentFiles; AddToRecentFiles trims the oldest entries from the front beyond
        /// this count.
        /// </summary>
        public int NumberOfRecentFiles = 15;

        /* Editor Settings */
        public int TabSize = 4;
        public string EditorFontName = "Courier New";
        public int EditorFontSize = 12;
        public int EditorZoomPercentage = 100;

        #endregion

        /// <summary>
        /// Adds the file just opened to the recentfiles list
        /// </summary>
        /// <param name="filename"></param>
        public void AddToRecentFiles(string filename)
        {
            try
            {
                var index = -1;
                // The lookup uses PathComparer.Default instead of plain string equality.
                for (var i = 0; i < App.Settings.RecentFiles.Count; i++)
                {
                    var s = App.Settings.RecentFiles[i];
                    if (PathComparer.Default.Equals(filename, s))
                    {
                        index = i;
                        break;
                    }
                }

                if (index >= 0)
                {
                    // The file is already the newest entry, so the method returns without saving.
                    if (index == (App.Settings.RecentFiles.Count - 1))
                        return;

                    // An existing entry moves to the end: for example, [a, b, c] with a added
                    // becomes [b, c, a].
                    App.Settings.RecentFiles.RemoveAt(index);
                }

                App.Settings.RecentFiles.Add(filename);

                // With a cap of 15 and 16 entries, index 0 is dropped; a smaller cap drops
                // several.
                while (App.Settings.RecentFiles.Count > App.Settings.NumberOfRecentFiles)
                    App.Settings.RecentFiles.RemoveAt(0);


                // Any exception, including one from saving, is swallowed by the catch below.
                App.SaveSettings();
            }
            catch
            {
                //No need to add the file to recentfiles...
            }
        }
        /// <summary>
        /// Removes the file from the recentfiles list
        /// </summary>
        /// <param name="filename"></param>
        public void RemoveFromRecentFiles(string filename)
        {

            // List.Remove uses exact string equality; the settings are saved even when nothing was
            // removed.
            App.Settings.RecentFiles.Remove(filename);
            App.SaveSettings();
        }



    }
    public enum Language
    {
        Turkish,
        English
    }
}
