using System;
using System.IO;
using System.Xml.Serialization;

namespace lanviTor.Infrastructure {
  /// <summary>
  /// XmlSerializer round trips to files. A missing file throws FileNotFoundException unwrapped.
  /// </summary>
  public static class Xml {
    public static void Serialize(object value, string path) {
      var serializer = new XmlSerializer(value.GetType());
      using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
        serializer.Serialize(stream, value);
      }
    }

    public static object Deserialize(string path, Type type) {
      using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
        return new XmlSerializer(type).Deserialize(stream);
      }
    }

    public static T Deserialize<T>(string path) {
      return (T)Deserialize(path, typeof(T));
    }
  }
}
