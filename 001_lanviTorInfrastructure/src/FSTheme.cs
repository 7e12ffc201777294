using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Infrastructure
{
    /// <summary>
    /// Base class for all themes
    /// </summary>
    public abstract class FsTheme : IXmlSerializable
    {
        /// <summary>
        /// This is used to value differentiate system themes with user themes and control them
        /// </summary>
        public bool IsSystemTheme { get; internal set; }

        /// <summary>
        /// true, if this is default theme of its collection
        /// </summary>
        public bool IsDefaultTheme { get; internal set; }

        /// <summary>
        /// Name of this theme
        /// </summary>
        [NotNull]
        public string Name { get; internal set; }

        public const string POSTFIX_SYSTEM = "(Readonly)";

        public const string POSTFIX_DEFAULT = "(Default)";
        private readonly bool isDefaultPropertyTheme;
        private static readonly TypeConverter FontConverter = new FontConverter();
        private static readonly TypeConverter ColorConverter = new ColorConverter();
        /// <summary>
        /// Defaults are kept per concrete theme type and shared across all instances, filled only
        /// by themes created with isDefaultPropertyTheme.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, object>> propertyDefaultValues = new Dictionary<Type, Dictionary<string, object>>();
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        protected FsTheme()
        {
            Name = string.Empty;
            IsSystemTheme = false;
        }

        protected FsTheme(bool isDefaultPropertyTheme)
            : this()
        {
            this.isDefaultPropertyTheme = isDefaultPropertyTheme;
        }

        /// <summary>
        /// Try gets a property with given key and type of T. If cannot founds, returns it's Default/Empty value.
        /// T can be any of these: Color, Font, List(Of Color), String, Integer, Double, ValueType (Enum)
        /// </summary>
        protected T Get<T>(string key)
        {
            T value;
            if (TryGet(key, out value))
                return value;
            return DefaultOf<T>(key);
        }

        /// <summary>
        /// Try gets a property with given key and type of T. Returns false when failed.
        /// T can be any of these: Color, Font, List(Of Color), String, Integer, Double, ValueType (Enum)
        /// </summary>
        protected bool TryGet<T>(string key, out T value)
        {
            // Reads see the pending temp layer whenever one exists, so uncommitted edits are
            // visible before commit.
            var props = tempChanges == null ? properties : tempChanges.properties;
            object result;
            if (props.TryGetValue(key, out result) && result != null)
            {
                if (typeof(T) == result.GetType())
                {
                    value = (T)result;
                    return true;
                }

                // Enums are stored as their names by Set and by XML import, so they are parsed
                // back here; a name that fails to parse falls through to the default.
                if (typeof(T).IsEnum)
                {
                    if (result is string)
                    {
                        try
                        {
                            value = (T)Enum.Parse(typeof(T), (string)result);
                            return true;
                        }
                        catch
                        {
                        }
                    }
                }

                // Integers and doubles come back from XML import as strings too, written there in
                // the current culture, and are read back the same way.
                if ((typeof(T) == typeof(int) || typeof(T) == typeof(double)) && result is string)
                {
                    try
                    {
                        value = (T)Convert.ChangeType(result, typeof(T));
                        return true;
                    }
                    catch
                    {
                    }
                }
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// Sets a property. Supported types of value are: 
        /// Color, Font, List(Of Color), String, Integer, Double, ValueType (Enum)
        /// </summary>
        protected void Set(string key, object value)
        {
            if (key == null || value == null)
                return;

            // The clone must be taken before writing, otherwise the edit lands in the permanent
            // properties and cannot be reverted.
            TryStartTempChange();
            var props = tempChanges == null ? properties : tempChanges.properties;
            if (value.GetType().IsEnum)
            {
                props[key] = value.ToString();
            }
            else
            {
                props[key] = value;
            }

            // Defaults are recorded only for permanent writes, so a temp edit on a
            // default-property theme never changes the shared defaults.
            if (isDefaultPropertyTheme && tempChanges == null)
            {
                Type type = GetType();
                Dictionary<string, object> propertyDefaultValue;
                if (!propertyDefaultValues.TryGetValue(type, out propertyDefaultValue))
                {
                    propertyDefaultValue = new Dictionary<string, object>();
                    propertyDefaultValues[type] = propertyDefaultValue;
                }
                // A copy is stored so later changes to the caller's Font or list do not alter the
                // default.
                propertyDefaultValue[key] = CreateCopyOf(value);
            }
        }

        /// <summary>
        /// Clones this theme deeply.
        /// </summary>
        public FsTheme Clone()
        {
            // This requires a public parameterless constructor on every subclass. Only properties
            // are copied; Name, flags and any temp layer are not.
            FsTheme result = (FsTheme)Activator.CreateInstance(GetType());
            foreach (var pair in properties)
            {
                // Values CreateCopyOf cannot copy are stored as null, which TryGet treats as
                // missing.
                result.properties.Add(pair.Key, CreateCopyOf(pair.Value));
            }

            return result;
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(Name))
                return string.Empty;

            string result = Name;
            if (IsSystemTheme)
                result += " " + POSTFIX_SYSTEM;
            if (IsDefaultTheme)
                result += " " + POSTFIX_DEFAULT;
            return result;
        }

        #region internal helper functions

        /// <summary>
        /// Gets default value of specified key. If nothing found, it tries to create a New T() value
        /// </summary>
        [NotNull]
        private T DefaultOf<T>(string key)
        {
            Type type = typeof(T);

            // Does a default value of given key is set?
            Dictionary<string, object> propertyDefaultValue;
            object result;
            // A stored default of a different type is ignored and the type fallbacks below are
            // used instead.
            if (key != null && propertyDefaultValues.TryGetValue(GetType(), out propertyDefaultValue) && propertyDefaultValue.TryGetValue(key, out result))
            {
                if (result != null && result.GetType() == type)
                {
                    // we use a copy of it
                    var resultCopy = CreateCopyOf(result);
                    if (resultCopy != null)
                        return (T)resultCopy;
                }
            }

            // we have some default values for popular types...
            if (type == typeof(Color))
                return (T)(object)Color.Black;
            if (type == typeof(Font))
                return (T)(object)SystemFonts.DefaultFont;
            if (type == typeof(string))
                return (T)(object)string.Empty;
            // Enums land here and yield their zero value.
            if (type.IsValueType)
                return default(T);

            // all other cases
            return Activator.CreateInstance<T>();
        }

        /// <summary>
        /// Creates a shall or deep copy of o
        /// </summary>
        [CanBeNull]
        private static object CreateCopyOf(object o)
        {
            if (o == null)
                return null;

            var type = o.GetType();

            if (type == typeof(Color))
                return (Color)o;
            if (type == typeof(Font))
                return ((Font)o).Clone();

            if (type == typeof(List<Color>))
                return new List<Color>((List<Color>)o);

            if (type == typeof(string))
                return o;

            if (type.IsValueType)
                return o;

            // we cannot copy
            return null;
        }

        /// <summary>
        /// this function will compute equality  of two object slowly
        /// </summary>
        private static bool AreValuesEqual(object value1, object value2)
        {
            if (value2 == null && value1 == null)
                return true;
            if (value2 == null || value1 == null)
                return false;

            try
            {
                var type1 = value1.GetType();
                if (value2.GetType() != type1)
                    return false;

                // we deep check all enumerables like lists...
                IList l1, l2;
                // Lists are compared element by element, so two List<Color> with the same colours
                // count as equal.
                if (value2 is IList)
                {
                    l1 = (IList)value2;
                    l2 = (IList)value1;
                    if (l1.Count != l2.Count)
                        return false;
                    for (int i = 0; i < l1.Count; i++)
                    {
                        if (!AreValuesEqual(l1[i], l2[i]))
                            return false;
                    }
                    return true;
                }

                // slow methods where nessesary...
                if (type1 == typeof(Color))
                    return ((Color)value1).Equals(value2);
                if (type1 == typeof(Font))
                    return ((Font)value1).Equals(value2);
                if (type1 == typeof(string))
                    return ((string)value1).Equals(value2);
                // Boxed values such as ints and doubles are compared by value.
                return value1.Equals(value2);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks to see if this theme has all same values of another theme (all values must be equal to their values in the other theme)
        /// </summary>
        public bool HasSamePropertiesWith(FsTheme other)
        {
            // This throws if other is null.
            if (GetType() != other.GetType())
                return false;
            if (properties.Count != other.properties.Count)
                return false;
            object value;
            foreach (var pair in properties)
            {
                if (!other.properties.TryGetValue(pair.Key, out value))
                    return false;
                if (!AreValuesEqual(pair.Value, value))
                    return false;
            }
            return true;
        }
        #endregion

        #region a layer for temp changes
        /// <summary>
        /// When set to false it removes all changes
        /// </summary>
        public bool UseTempChanges
        {
            get { return useTempChanges; }
            set
            {
                this.useTempChanges = value;
                // Turning the flag off drops pending edits without committing them.
                if (!useTempChanges)
                    tempChanges = null;
            }
        }

        /// <summary>
        /// true if this theme has temp changes
        /// </summary>
        public bool HasTempChanges
        {
            get
            {
                return tempChanges != null;
            }
        }

        [CanBeNull]
        private FsTheme tempChanges;
        private bool useTempChanges;

        private void TryStartTempChange()
        {
            // Only the first Set after enabling takes a snapshot; later Sets write into that same
            // snapshot.
            if (UseTempChanges && tempChanges == null)
            {
                tempChanges = Clone();
            }
        }

        /// <summary>
        /// Commits temp changes as permanent change and returns true if any changes found
        /// </summary>        
        public bool CommitTempChanges()
        {
            // System themes never commit, so their edits stay pending until reverted or discarded.
            if (tempChanges == null || IsSystemTheme)
                return false;
            // The temp layer is a full clone, so replacing everything also keeps keys that were
            // not edited.
            properties.Clear();
            foreach (var item in tempChanges.properties)
            {
                properties.Add(item.Key, item.Value);
            }
            tempChanges = null;
            return true;
        }

        /// <summary>
        /// Reverts any temp changes, and returns reverted changes or null
        /// </summary>
        [CanBeNull]
        public FsTheme RevertTempChanges()
        {
            FsTheme result = tempChanges;
            tempChanges = null;
            return result;
        }
        #endregion

        #region XML Serialization
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void WriteXml(XmlWriter writer)
        {
            // Pending edits are thrown away before export, so only committed values are written.
            RevertTempChanges();

            writer.WriteAttributeString("Name", Name);
            writer.WriteStartElement("Properties");
            foreach (var pair in properties)
            {
                if (!string.IsNullOrWhiteSpace(pair.Key) && pair.Value != null)
                {
                    writer.WriteStartElement(pair.Key);
                    PropertyWriteXml(writer, pair.Value);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Converts a property value to XML and writes it
        /// </summary>
        private void PropertyWriteXml(XmlWriter writer, object value)
        {
            // Strings are also IEnumerable and must stay single values; other collections become
            // one "c" child per item.
            if (!(value is string) && value is System.Collections.IEnumerable)
            {
                var list = (System.Collections.IEnumerable)value;
                foreach (var item in list)
                {
                    var tmp = ToXml(item);
                    if (tmp != null)
                        writer.WriteElementString("c", tmp);
                }
            }
            else
            {
                var tmp = ToXml(value);
                if (tmp != null)
                    writer.WriteString(tmp);
            }
        }

        /// <summary>
        /// Converts an object to XML if is supported
        /// </summary>
        [CanBeNull]
        private static string ToXml(object o)
        {
            if (o == null)
                return null;

            try
            {
                if (o is Color)
                    return ColorConverter.ConvertToString(o);
                if (o is Font)
                    return FontConverter.ConvertToString(o);
                return o.ToString();
            }
            catch (Exception ex)
            {
                Logger.Warning("FsTheme.ToXml error", ex);
                return null;
            }
        }

        /// <summary>
        /// The reader must end just past this theme's end element even on errors, so the collection
        /// loop can go on to the next theme.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            string nodeName = reader.LocalName;
            try
            {
                var name = reader["Name"];
                if (string.IsNullOrEmpty(name))
                    throw new XmlSyntaxException("No name attribute for '" + nodeName + "' node!");

                Name = name;

                reader.Read();
                // MoveToContent skips whitespace and comments before the Properties check.
                if (reader.MoveToContent() != XmlNodeType.Element || reader.LocalName != "Properties")
                    throw new XmlSyntaxException("Cannot read " + GetType().Name + ", first node of a Theme should be 'Properties'!");

                if (!reader.IsEmptyElement)
                {
                    reader.Read();
                    while (reader.MoveToContent() == XmlNodeType.Element)
                    {
                        PropertyReadXml(reader);
                    }

                    if (reader.MoveToContent() != XmlNodeType.EndElement || reader.LocalName != "Properties")
                        throw new XmlSyntaxException("End of 'Properties' node is expected instead of '" + reader.LocalName + "' node! Cannot read rest of the theme");

                    reader.Read();
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("FsTheme.ReadXml error", ex);
            }
            finally
            {
                try
                {
                    // On success or failure this advances to the closing tag of the starting node,
                    // so one bad theme does not break the rest of the read.
                    while (reader.MoveToContent() != XmlNodeType.EndElement || reader.LocalName != nodeName)
                    {
                        if (!reader.Read())
                            throw new XmlSyntaxException("Could not find end of the node: " + nodeName);
                    }
                    reader.Read();
                }
                catch (Exception ex)
                {
                    Logger.Warning("FsTheme.ReadXml error2", ex);
                }
            }
        }

        private void PropertyReadXml(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            string nodeName = reader.LocalName;
            try
            {
                // The name suffix decides the type: "...Colors" means a list of "c" children,
                // because the XML holds no type information.
                if (nodeName.EndsWith("Colors", StringComparison.Ordinal)) // this must be a list of colors
                {
                    if (!reader.IsEmptyElement)
                    {
                        List<Color> list = new List<Color>();
                        reader.Read();
                        while (reader.MoveToContent() == XmlNodeType.Element)
                        {
                            // ReadString leaves the reader on the child's end tag, and the Read
                            // after it moves past that tag.
                            var c = FromXml(nodeName, reader.ReadString());
                            if (c is Color)
                            {
                                list.Add((Color)c);
                            }
                            reader.Read();
                        }
                        // A list with no parsable colours is still stored, as an empty list.
                        properties[nodeName] = list;
                    }
                }
                else
                {
                    var value = FromXml(nodeName, reader.ReadString());
                    if (value != null)
                        properties[nodeName] = value;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("FsTheme.PropertyReadXml error", ex);
            }
            finally
            {
                try
                {
                    while (reader.MoveToContent() != XmlNodeType.EndElement || reader.LocalName != nodeName)
                    {
                        if (!reader.Read())
                            throw new XmlSyntaxException("Could not find end of the node: " + nodeName);
                    }
                    reader.Read();
                }
                catch (Exception ex)
                {
                    Logger.Warning("FsTheme.PropertyReadXml error2", ex);
                }
            }
        }

        /// <summary>
        /// Converts an XML value to an object depending on its key: Color, Font or String
        /// </summary>
        [CanBeNull]
        private static object FromXml(string key, string value)
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
                return null;

            try
            {
                // Keys ending in Color, Colors or Font are parsed; anything else stays a string,
                // so ints, doubles and enums come back as strings, and TryGet converts them
                // again.
                if (key.EndsWith("Color", StringComparison.Ordinal) || key.EndsWith("Colors", StringComparison.Ordinal))
                    return ColorConverter.ConvertFromString(value);
                if (key.EndsWith("Font", StringComparison.Ordinal))
                    return FontConverter.ConvertFromString(value);

                return value;
            }
            catch (Exception ex)
            {
                Logger.Warning("FsTheme.FromXml error, key:{0}, value:{1}", ex, key, value);
                return null;
            }
        }
        #endregion
    }
}
