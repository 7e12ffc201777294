using System;
using System.Diagnostics;
using System.Globalization;

namespace lanviTor.Infrastructure {
  /// <summary>
  /// Writes level, message and exception through System.Diagnostics.Trace.
  /// </summary>
  public static class Logger {
    public static void Error(string message, Exception exception) {
      Write("ERROR", message, exception);
    }

    public static void Warning(string message, Exception exception, params object[] args) {
      Write("WARNING", Format(message, args), exception);
    }

    public static void Info(string format, params object[] args) {
      Write("INFO", Format(format, args), null);
    }

    private static string Format(string format, object[] args) {
      if (format == null || args == null || args.Length == 0)
        return format;

      try {
        return string.Format(CultureInfo.InvariantCulture, format, args);
      }
      catch (FormatException) {
        return format;
      }
    }

    private static void Write(string level, string message, Exception exception) {
      var text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + level + ": " + message;
      if (exception != null)
        text += Environment.NewLine + exception;
      Trace.WriteLine(text);
    }
  }
}
