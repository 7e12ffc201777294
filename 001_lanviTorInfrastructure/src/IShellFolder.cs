using System.Runtime.InteropServices;

namespace lanviTor.Infrastructure {
  /// <summary>
  /// The shell's folder interface as SHGetDesktopFolder hands it out. No member is called here,
  /// so none is declared.
  /// </summary>
  [ComImport]
  [Guid("000214E6-0000-0000-C000-000000000046")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IShellFolder {
  }
}
