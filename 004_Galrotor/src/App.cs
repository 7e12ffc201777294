/*
 * Loads and saves one static settings object as XML at a path relative to the working directory,
 * and caches a value read from the entry assembly. After ReadSettings, Settings is never null: a
 * missing file gives defaults silently, and any other failure gives defaults after logging.
 */
using System;
using System.Reflection;
using lanviTor.Infrastructure;

namespace Galrotor
{
    public class App
    {
        private const string SETTINGS_PATH = "galrotor_ini.xml";
        public static VelvilorSettings Settings { get; private set; }

        private static string productName;
        public static string ProductName
        {
            // Computed on first access and cached; if it comes back null, each later access tries
            // again.
            get { return productName ?? (productName = Assembly.GetEntryAssembly().GetProduct()); }
        }

        public static void ReadSettings()
        {
            try
            {
                Settings = Xml.Deserialize<VelvilorSettings>(SETTINGS_PATH);
            }
            catch (System.IO.FileNotFoundException)
            {
                Settings = new VelvilorSettings();
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot read settings", ex);
                Settings = new VelvilorSettings();
            }
        }

        public static void SaveSettings()
        {
            // Skips saving when ReadSettings has not run yet.
            if (Settings == null) return;
            try
            {
                Xml.Serialize(Settings, SETTINGS_PATH);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot save App settings", ex);
            }
        }
    }
}
