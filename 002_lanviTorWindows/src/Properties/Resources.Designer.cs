namespace lanviTor.Windows.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Resources.resx (the accordion's tab images and the message box
    /// images, which CustomMessageBox looks up by name).
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("lanviTor.Windows.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap expanded
        {
            get { return (Bitmap)ResourceManager.GetObject("expanded", Culture); }
        }

        internal static Bitmap collapsed
        {
            get { return (Bitmap)ResourceManager.GetObject("collapsed", Culture); }
        }
    }
}
