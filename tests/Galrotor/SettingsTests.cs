/*
 * Tests the App settings store. It checks the defaults after reading in an empty directory, a save
 * and read round trip, the fallback to defaults when the XML file is cut off, and the order and
 * cap of the recent-file list.
 */
using System.IO;
using Galrotor;
using Xunit;

namespace Tests.Galrotor
{
    public class SettingsTests
    {
        [Fact]
        public void ReadSettingsFallsBackToDefaultsAndRoundTrips()
        {
            using (var directory = new WorkingDirectory())
            {
                Assert.Equal("COM1", App.Settings.ComPort);
                Assert.Equal(15, App.Settings.NumberOfRecentFiles);
                Assert.Empty(App.Settings.OpenFiles);

                App.Settings.ComPort = "COM7";
                App.Settings.SelectedLanguage = Language.English;
                App.Settings.OpenFiles.Add("a.st4");
                App.SaveSettings();
                App.ReadSettings();
                Assert.Equal("COM7", App.Settings.ComPort);
                Assert.Equal(Language.English, App.Settings.SelectedLanguage);
                Assert.Equal(new[] { "a.st4" }, App.Settings.OpenFiles);

                // A truncated XML file must not make ReadSettings throw; it gives back the
                // defaults.
                directory.Write("galrotor_ini.xml", "<VelvilorSettings><ComPort>");
                App.ReadSettings();
                Assert.Equal("COM1", App.Settings.ComPort);
            }
        }

        [Fact]
        public void RecentFilesKeepNewestLastWithinTheCap()
        {
            using (new WorkingDirectory())
            {
                var settings = App.Settings;
                settings.NumberOfRecentFiles = 3;
                // With a cap of 3, re-adding "a" moves it to the end: a, b, c and then a gives b,
                // c, a.
                foreach (var file in new[] { "a", "b", "c", "a" })
                    settings.AddToRecentFiles(file);
                Assert.Equal(new[] { "b", "c", "a" }, settings.RecentFiles);

                // Already the newest: nothing changes and nothing is saved.
                File.Delete("galrotor_ini.xml");
                settings.AddToRecentFiles("a");
                Assert.False(File.Exists("galrotor_ini.xml"));

                // Adding "d" to a full list drops the oldest entry "b".
                settings.AddToRecentFiles("d");
                Assert.Equal(new[] { "c", "a", "d" }, settings.RecentFiles);
                settings.RemoveFromRecentFiles("a");
                // Reading back shows that RemoveFromRecentFiles saved the shorter list.
                App.ReadSettings();
                Assert.Equal(new[] { "c", "d" }, App.Settings.RecentFiles);
            }
        }
    }
}
