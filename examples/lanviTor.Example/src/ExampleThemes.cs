using System.Drawing;
using lanviTor.Infrastructure;

namespace lanviTor.Example
{
    /// <summary>
    /// A theme with one property. FsTheme keeps the values by key and writes them to XML.
    /// </summary>
    public class ExampleTheme : FsTheme
    {
        public Color WindowColor
        {
            get { return Get<Color>("WindowColor"); }
            set { Set("WindowColor", value); }
        }
    }

    /// <summary>
    /// The example's themes: one read-only system theme, user themes added by AddUserTheme.
    /// </summary>
    public class ExampleThemeCollection : FsThemeCollection<ExampleTheme>
    {
        public ExampleThemeCollection()
        {
            AddSystemTheme("Classic", new ExampleTheme { WindowColor = SystemColors.Control });
        }
    }
}
