/*
 * Stores themes of one type in a store keyed by theme name, where names are compared ignoring case
 * under the current culture. Themes enter through Add, which sanitizes the name, makes it unique
 * and stamps the theme as user or system. System themes cannot be renamed or removed, and they are
 * left out of export and import. At most one theme carries the default flag: the first theme added
 * gets it, and it moves when the default is removed. Export and Import go through WriteXml and
 * ReadXml; Import reads a whole temporary collection from the file and then adds only new or
 * changed themes to this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using lanviTor.Infrastructure.Annotations;
using System.Text.RegularExpressions;

namespace lanviTor.Infrastructure
{
    /// <summary>
    /// Generic theme collections base class
    /// </summary>
    public abstract class FsThemeCollection<TTheme> : ICollection<TTheme>, IXmlSerializable where TTheme : FsTheme
    {
        public void AddUserTheme(string name, [NotNull] TTheme theme)
        {
            Add(name, theme, false);
        }

        protected void AddSystemTheme(string name, [NotNull] TTheme theme)
        {
            Add(name, theme, true);
        }

        private void Add(string name, [NotNull] TTheme theme, bool isSystemTheme)
        {
            // The name is cleaned before every check below, so the comparison with theme.Name and
            // the uniqueness tests all see the cleaned form.
            name = RemoveInvalidChars(name);

            if (theme.IsSystemTheme)
                throw new ArgumentException("This is a readonly system theme.", "theme");

            // Adding a theme that is already stored is a no-op when the cleaned name equals its
            // current name, and an error under any other name.
            if (this.Contains(theme))
            {
                if (theme.Name == name)
                {
                    return;
                }
                else
                {
                    throw new ArgumentException("This theme is already saved with another name: " + theme.Name, "theme");
                }
            }

            // A theme that already has a name is refused if that name is taken; otherwise it is
            // cloned, and the clone is what gets stored. FsTheme.Clone copies only the properties,
            // so the clone starts with an empty Name and IsSystemTheme false.
            if (!string.IsNullOrEmpty(theme.Name))
            {
                if (themes.Contains(theme.Name))
                    throw new ArgumentException("There is already a theme with this name: " + theme.Name, "theme");
                theme = theme.Clone() as TTheme;
                if (theme == null)
                    throw new Exception("Theme clone should have same type as original theme. Type:" + typeof(TTheme).Name);
            }

            // System themes must be named. An unnamed user theme gets the first free "Theme N": if
            // "Theme 1" exists, it becomes "Theme 2".
            if (string.IsNullOrWhiteSpace(name))
            {
                if (isSystemTheme)
                    throw new ArgumentException("Theme name should not be empty.", "name");
                int i = 0;
                do
                {
                    i++;
                    name = "Theme " + i;
                } while (themes.Contains(name));
            }
            else if (themes.Contains(name))
            {
                // On a clash the counter starts the suffix at 2, so "Dark" becomes "Dark (2)",
                // then "Dark (3)" if that is taken too.
                string origianlName = name;
                int i = 1;
                do
                {
                    i++;
                    name = origianlName + " (" + i + ")";
                } while (themes.Contains(name));
            }

            theme.IsSystemTheme = isSystemTheme;
            theme.Name = name;
            // The first theme in an empty collection becomes the default, so the DefaultTheme
            // getter normally finds a flagged theme.
            if (themes.Count == 0)
                theme.IsDefaultTheme = true;

            themes.Add(theme);
        }

        public void RenameUserTheme([NotNull] TTheme theme, [NotNull] string newName)
        {
            // This test runs before the name is cleaned and before the system-theme check. A name
            // equal to the current one, ignoring case, returns quietly, even for a system theme.
            if (string.Equals(theme.Name, newName, StringComparison.CurrentCultureIgnoreCase))
                return;

            newName = RemoveInvalidChars(newName);

            if (theme.IsSystemTheme)
                throw new ArgumentException(theme.Name + " is as system theme and cannot be renamed!", "theme");

            // Empty and clashing names get the same "Theme N" and "Name (N)" treatment as in Add.
            if (string.IsNullOrWhiteSpace(newName))
            {
                int i = 0;
                do
                {
                    i++;
                    newName = "Theme " + i;
                } while (themes.Contains(newName));
            }
            else if (themes.Contains(newName))
            {
                string origianlName = newName;
                int i = 1;
                do
                {
                    i++;
                    newName = origianlName + " (" + i + ")";
                } while (themes.Contains(newName));
            }

            // The key is updated before Name is set; the store's key selector reads Name, so the
            // two must end up matching.
            themes.UpdateKey(theme, newName);
            theme.Name = newName;
        }

        public bool Remove([NotNull] string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false; // string empty or null
            TTheme theme;
            if (themes.TryGetValue(name, out theme))
            {
                return Remove(theme);
            }
            return false;
        }

        public bool Remove([NotNull] TTheme theme)
        {
            // System themes are never removed, so Clear keeps them as well.
            if (theme.IsSystemTheme)
                return false;
            if (themes.Remove(theme))
            {
                // Clearing the name means the detached theme can later go back through Add without
                // taking the clone path.
                theme.Name = string.Empty;
                // When the default is removed, the flag passes to whichever theme is now first in
                // the store.
                if (theme.IsDefaultTheme)
                {
                    if (themes.Count > 0)
                    {
                        var newDefault = themes[0];
                        newDefault.IsDefaultTheme = true;
                    }
                    theme.IsDefaultTheme = false;
                }
                return true;
            }
            return false;
        }

        public IEnumerator<TTheme> GetEnumerator()
        {
            return themes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ICollection<TTheme>.Add([NotNull] TTheme theme)
        {
            // Adding through the interface is blocked because it would bypass the naming and
            // system-flag rules in Add.
            throw new InvalidOperationException("Use the AddUserTheme method");
        }

        public void Clear()
        {
            // Remove changes the store, so the themes are copied to an array first and the loop
            // walks that copy.
            var themeList = themes.ToArray();
            foreach (var t in themeList)
            {
                this.Remove(t);
            }
        }

        [NotNull]
        public TTheme DefaultTheme
        {
            get
            {
                // If no theme is flagged as default, the getter falls back to the first theme.
                var def = (from theme in themes
                           where theme.IsDefaultTheme
                           select theme).FirstOrDefault();
                if (def == null)
                    def = themes[0];
                return def;
            }
            set
            {
                // A theme that is not in this collection is ignored. Otherwise every flag is
                // cleared first, so exactly one theme ends up as default.
                if (this.Contains(value))
                {
                    foreach (var theme in themes)
                    {
                        theme.IsDefaultTheme = false;
                    }
                    value.IsDefaultTheme = true;
                }
            }
        }

        public bool Contains(TTheme theme)
        {
            return themes.Contains(theme);
        }

        public bool Contains(string name)
        {
            return themes.Contains(name);
        }

        public void CopyTo(TTheme[] array, int arrayIndex)
        {
            themes.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return themes.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }


        [ContractAnnotation("name:null=>false; =>true,theme:notnull; =>false, theme:null")]
        public bool TryGetTheme(string name, out TTheme theme)
        {
            if (name == null)
            {
                theme = default(TTheme);
                return false;
            }
            return themes.TryGetValue(name, out theme);
        }


        [ContractAnnotation("name:null=>false; =>true,theme:notnull; =>false, theme:null")]
        public bool TryGetThemeFromDisplayName(string name, out TTheme theme)
        {
            if (name == null)
            {
                theme = default(TTheme);
                return false;
            }

            foreach (var th in themes)
            {
                // This is a case-sensitive match against ToString, so the display form with its
                // suffixes, such as "Dark (Readonly) (Default)", must be given in full.
                if (th.ToString() == name)
                {
                    theme = th;
                    return true;
                }
            }
            theme = default(TTheme);
            return false;
        }

        [NotNull]
        private static string RemoveInvalidChars(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // The display suffixes are stripped first so a display name can't become a stored
            // name. The regex then keeps only ASCII letters, digits, space, underscore, dot and
            // parentheses; "My-Theme (Default)!" becomes "MyTheme ".
            text = text.Replace(FsTheme.POSTFIX_DEFAULT, string.Empty).Replace(FsTheme.POSTFIX_SYSTEM, string.Empty);

            return regexInvalidNameChars.Replace(text, string.Empty);
        }

        /// <summary>
        /// Exports themes to an XML file
        /// </summary>
        public void Export(string path)
        {
            try
            {
                // Failures are logged and not rethrown, so the caller gets no signal that the
                // export failed.
                Xml.Serialize(this, path);
            }
            catch (Exception ex)
            {
                Logger.Error("FsThemeCollection.Export error", ex);
            }
        }

        [CanBeNull]
        public ICollection<Tuple<string, string, string>> Import(string path)
        {
            try
            {
                // The file is read as a whole collection of this same runtime type, then merged. A
                // missing file returns null without logging; any other failure is logged and also
                // returns null.
                var t = (FsThemeCollection<TTheme>)Xml.Deserialize(path, GetType());
                return Import(path, t);
            }
            catch (FileNotFoundException)
            {
                // nothing to import :)
            }
            catch (Exception ex)
            {
                Logger.Error("FsThemeCollection.Import error", ex);
            }
            return null;
        }

        /// <summary>
        /// Imports themes from another theme collection
        /// </summary>
        [CanBeNull]
        public ICollection<Tuple<string, string, string>> Import(string path, FsThemeCollection<TTheme> temp)
        {
            // The collection types must match exactly; the path argument is not used in the merge.
            if (GetType() != temp.GetType())
                throw new ArgumentException("Invalid theme collection type", "temp");

            List<Tuple<string, string, string>> result = new List<Tuple<string, string, string>>();

            try
            {
                // System themes in the file are skipped. A theme is imported only when no theme of
                // that name exists or its properties differ; exact duplicates are dropped.
                foreach (var theme in temp.Where(theme => !theme.IsSystemTheme))
                {
                    TTheme oldTheme;
                    if (!TryGetTheme(theme.Name, out oldTheme) || !theme.HasSamePropertiesWith(oldTheme))
                    {
                        // we import new themes. upon any duplicate, we rename new themes
                        TTheme newTheme = (TTheme)theme.Clone();
                        // The clone has an empty Name, so Add does not take the name-clash
                        // exception path and instead picks a unique name, for example "Dark (2)".
                        AddUserTheme(theme.Name, newTheme);
                        if (theme.Name != newTheme.Name)
                        {
                            // Each rename, whether from a clash or from cleaning the name, is
                            // reported as ("Theme", name in the file, stored name).
                            result.Add(Tuple.Create("Theme", theme.Name, newTheme.Name));
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error("FsThemeCollection.Import error", ex);
            }
            return null;
        }
        #region XML Serialization
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Themes");
            // The default's name is written even when that default is a system theme, which is
            // itself not written. Each theme element is named after the TTheme type, and ReadXml
            // expects that same name back.
            writer.WriteAttributeString("Default", DefaultTheme.Name);
            var themeName = typeof(TTheme).Name;
            foreach (var theme in themes)
            {
                if (theme != null && !theme.IsSystemTheme)
                {
                    writer.WriteStartElement(themeName);
                    // FsTheme.WriteXml discards the theme's uncommitted temp changes before
                    // writing, so only committed values are exported.
                    theme.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader)
        {
            string nodeName = reader.LocalName;
            string defaultThemeName = null; ;
            try
            {
                // The reader starts on the outer element; this step moves to the inner "Themes"
                // element.
                reader.Read();
                if (reader.MoveToContent() != XmlNodeType.Element || reader.LocalName != "Themes")
                    throw new XmlSyntaxException("Cannot read " + GetType().Name + ", first node of a FsThemeCollection should be 'Themes'!");

                defaultThemeName = reader["Default"];
                if (!reader.IsEmptyElement)
                {
                    string themeNodeName = typeof(TTheme).Name;
                    reader.Read();
                    while (reader.MoveToContent() == XmlNodeType.Element)
                    {
                        // The first element with a wrong name stops reading of the remaining
                        // themes. The error is logged, and the themes read so far stay in the
                        // collection.
                        if (reader.LocalName != themeNodeName)
                            throw new XmlSyntaxException("Invalid theme node, '" + themeNodeName + "' node is expected instead of '" + reader.LocalName + "' node!");

                        var theme = Activator.CreateInstance<TTheme>();
                        theme.ReadXml(reader);
                        // Themes whose name attribute is missing are dropped. Name clashes here
                        // get "_1", "_2" suffixes, unlike Add's " (2)" form, and these themes are
                        // stored without cleaning their names or setting a default flag.
                        if (!string.IsNullOrEmpty(theme.Name))
                        {
                            if (themes.Contains(theme.Name))
                            {
                                string origianlName = theme.Name;
                                int i = 0;
                                do
                                {
                                    i++;
                                    theme.Name = origianlName + "_" + i;
                                } while (themes.Contains(theme.Name));
                            }
                            themes.Add(theme);
                        }
                    }

                    if (reader.MoveToContent() != XmlNodeType.EndElement || reader.LocalName != "Themes")
                        throw new XmlSyntaxException("End of 'Themes' node is expected instead of '" + reader.LocalName + "' node! Cannot read rest of the FsThemeCollection");

                    reader.Read();
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("FsThemeCollection.ReadXml error", ex);
            }
            finally
            {
                try
                {
                    // Whether or not reading failed, the reader is moved past the end of the outer
                    // element so the caller can continue after it.
                    while (reader.MoveToContent() != XmlNodeType.EndElement || reader.LocalName != nodeName)
                    {
                        if (!reader.Read())
                            throw new XmlSyntaxException("Could not find end of the node: " + nodeName);
                    }
                    reader.Read();
                }
                catch (Exception ex)
                {
                    Logger.Warning("FsThemeCollection.ReadXml error2", ex);
                }

                // The default is set only after all themes are loaded. An unknown name leaves no
                // theme flagged, and the getter then falls back to the first theme.
                if (defaultThemeName != null)
                {
                    try
                    {
                        TTheme defaultTheme;
                        if (themes.TryGetValue(defaultThemeName, out defaultTheme))
                        {
                            DefaultTheme = defaultTheme;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning("FsThemeCollection.ReadXml error3", ex);
                    }
                }
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        static readonly Regex regexInvalidNameChars = new Regex(@"[^0-9a-zA-Z _\.\(\)]");
        [NotNull]
        private readonly GenericKeyedCollection<string, TTheme> themes = new GenericKeyedCollection<string, TTheme>(v => (v != null) ? v.Name : null, StringComparer.CurrentCultureIgnoreCase);
        #endregion
    }
}
