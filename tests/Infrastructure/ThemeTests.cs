/*
 * Tests FsTheme, a store of named properties read and written through Get and Set by key, with an
 * optional temp layer that can be committed or reverted. It also tests FsThemeCollection, which
 * names, looks up, removes, renames, exports and imports themes. TestTheme declares a color, an
 * enum and an int property so the export and import round trip covers each kind.
 * TestThemeCollection starts with the single system theme "Classic". As the lookups with lowercase
 * names show, theme names are matched without regard to case.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using lanviTor.Infrastructure;
using Xunit;

namespace Tests.Infrastructure
{
    public class TestTheme : FsTheme
    {
        public TestTheme() { }

        public TestTheme(bool isDefaultPropertyTheme) : base(isDefaultPropertyTheme) { }

        public Color BackColor
        {
            // An unset BackColor reads as Color.Black, as asserted below, so Get does not just
            // give default(Color).
            get { return Get<Color>("BackColor"); }
            set { Set("BackColor", value); }
        }

        public DayOfWeek Day
        {
            get { return Get<DayOfWeek>("Day"); }
            set { Set("Day", value); }
        }

        public int Size
        {
            get { return Get<int>("Size"); }
            set { Set("Size", value); }
        }
    }

    public class TestThemeCollection : FsThemeCollection<TestTheme>
    {
        public TestThemeCollection()
        {
            // The system theme added here becomes the collection's default, as the display-name
            // checks below show.
            AddSystemTheme("Classic", new TestTheme { BackColor = Color.Gray });
        }
    }

    public class ThemeTests
    {
        [Fact]
        public void PropertyStoreWithTempLayer()
        {
            var theme = new TestTheme { BackColor = Color.Red, Day = DayOfWeek.Friday };
            Assert.Equal(DayOfWeek.Friday, theme.Day);

            // With temp changes on, writes go to the temp layer: reverting restores Red, and
            // committing makes Green stay after the layer is turned off.
            theme.UseTempChanges = true;
            theme.BackColor = Color.Blue;
            Assert.True(theme.HasTempChanges);
            Assert.Equal(Color.Blue, theme.BackColor);
            Assert.NotNull(theme.RevertTempChanges());
            Assert.Equal(Color.Red, theme.BackColor);

            theme.BackColor = Color.Green;
            Assert.True(theme.CommitTempChanges());
            theme.UseTempChanges = false;
            Assert.Equal(Color.Green, theme.BackColor);
            Assert.Equal(Color.Black, new TestTheme().BackColor);
            // Separate instances with equal values count as having the same properties.
            Assert.True(new TestTheme { Size = 3 }.HasSamePropertiesWith(new TestTheme { Size = 3 }));
        }

        [Fact]
        public void SystemThemesNeverCommit()
        {
            var collection = new TestThemeCollection();
            var system = collection.Single();
            Assert.True(system.IsSystemTheme);
            system.UseTempChanges = true;
            system.BackColor = Color.Yellow;
            // A system theme refuses to commit, and reverting restores its Gray.
            Assert.False(system.CommitTempChanges());
            system.RevertTempChanges();
            Assert.Equal(Color.Gray, system.BackColor);
        }

        [Fact]
        public void CollectionNamingRules()
        {
            var collection = new TestThemeCollection();
            var first = new TestTheme();
            // An empty name gets "Theme 1", and a taken name gets " (2)" appended.
            collection.AddUserTheme("", first);
            Assert.Equal("Theme 1", first.Name);
            var second = new TestTheme();
            collection.AddUserTheme("Theme 1", second);
            Assert.Equal("Theme 1 (2)", second.Name);
            var third = new TestTheme();
            collection.AddUserTheme("My*Theme (Default)", third);
            // The '*' is removed and the " (Default)" suffix is stripped, leaving a trailing
            // space.
            Assert.Equal("MyTheme ", third.Name);
            // A system theme cannot be added as a user theme.
            Assert.Throws<ArgumentException>(() => collection.AddUserTheme("Other", collection.First(t => t.IsSystemTheme)));
            Assert.True(collection.Contains("theme 1"));
            // Display names append " (Readonly)" for system themes and " (Default)" for the
            // default, and TryGetThemeFromDisplayName accepts that form.
            Assert.Equal("Classic (Readonly) (Default)", collection.DefaultTheme.ToString());

            TestTheme found;
            Assert.True(collection.TryGetThemeFromDisplayName("Classic (Readonly) (Default)", out found));
            Assert.False(collection.TryGetTheme(null, out found));
        }

        [Fact]
        public void RemovingTheDefaultHandsItOnAndRenameKeepsTheKeyInStep()
        {
            var collection = new TestThemeCollection();
            var a = new TestTheme();
            var b = new TestTheme();
            collection.AddUserTheme("A", a);
            collection.AddUserTheme("B", b);
            collection.DefaultTheme = a;
            // Removing the default theme clears its name and default flag and hands the default to
            // the system theme, which itself cannot be removed.
            Assert.True(collection.Remove("a"));
            Assert.Equal(string.Empty, a.Name);
            Assert.False(a.IsDefaultTheme);
            Assert.True(collection.DefaultTheme.IsSystemTheme);
            Assert.False(collection.Remove(collection.DefaultTheme));

            // Renaming updates both the theme's Name and its lookup key, so the old name no longer
            // finds it.
            collection.RenameUserTheme(b, "Renamed");
            Assert.Equal("Renamed", b.Name);
            TestTheme found;
            Assert.True(collection.TryGetTheme("renamed", out found));
            Assert.Same(b, found);
            Assert.False(collection.TryGetTheme("B", out found));
        }

        [Fact]
        public void ExportThenImportIntoFreshCollection()
        {
            var path = Path.Combine(Path.GetTempPath(), "themes-" + Guid.NewGuid() + ".xml");
            try
            {
                var source = new TestThemeCollection();
                source.AddUserTheme("Dark", new TestTheme { BackColor = Color.FromArgb(20, 30, 40), Day = DayOfWeek.Monday, Size = 12 });
                source.AddUserTheme("Light", new TestTheme { BackColor = Color.White });
                source.Export(path);

                var target = new TestThemeCollection();
                target.AddUserTheme("Dark", new TestTheme { BackColor = Color.Red });
                // The imported "Dark" clashes with an existing theme, so it is added as "Dark (2)"
                // and reported as a ("Theme", old name, new name) tuple.
                var renamed = target.Import(path);

                Assert.Equal(new[] { Tuple.Create("Theme", "Dark", "Dark (2)") }, renamed);
                TestTheme imported;
                Assert.True(target.TryGetTheme("Dark (2)", out imported));
                Assert.Equal(Color.FromArgb(20, 30, 40).ToArgb(), imported.BackColor.ToArgb());
                Assert.Equal(DayOfWeek.Monday, imported.Day);
                Assert.Equal(12, imported.Size);
                Assert.True(target.Contains("Light"));
                // Four themes in all: Classic, the original Dark, Dark (2) and Light.
                Assert.Equal(4, target.Count);

                // Importing the same file again finds equal themes and adds nothing new for them.
                Assert.Empty(target.Import(path).Where(t => t.Item2 == "Light"));
                // Importing a missing file returns null rather than an empty list.
                Assert.Null(target.Import(path + ".missing"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
