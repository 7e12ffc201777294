/*
 * Platform-invoke declarations for kernel32 and shell32. The raw shell entry points are private;
 * public wrappers compute the arguments and turn failing HRESULTs into exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace lanviTor.Infrastructure {
  internal static class NativeMethods {
    private const string KERNEL32_DLL = "kernel32.dll";
    private const string SHELL32_DLL = "shell32.dll";

    //https://learn.microsoft.com/en-us/windows/win32/api/winbase/nf-winbase-setthreadexecutionstate
    [DllImport(KERNEL32_DLL, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    public static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

    /// <summary>
    /// PreserveSig keeps the HRESULT as the return value, so the wrapper decides how failures
    /// surface.
    /// </summary>
    [DllImport(SHELL32_DLL, CharSet = CharSet.Unicode, PreserveSig = true, EntryPoint = "SHGetDesktopFolder", SetLastError = true)]
    private static extern int SHGetDesktopFolder_([Out, MarshalAs(UnmanagedType.Interface)] out IShellFolder ppshf);

    [DllImport(SHELL32_DLL, PreserveSig = true, EntryPoint = "SHOpenFolderAndSelectItems")]
    private static extern int SHOpenFolderAndSelectItems_([In] IntPtr pidlFolder, uint cidl, [In, Optional, MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, int dwFlags);

    /// <summary>
    /// Frees an item ID list; the caller owns each PIDL it passes here.
    /// </summary>
    [DllImport(SHELL32_DLL, EntryPoint = "ILFree")]
    public static extern void ILFree([In] IntPtr /*ITEMIDLIST**/ pidl);    

    /// <summary>
    /// ThrowExceptionForHR throws for failure codes and returns normally for success, so the folder
    /// is returned only on success.
    /// </summary>
    public static IShellFolder SHGetDesktopFolder() {
      int result = SHGetDesktopFolder_(out var windowsDesktopShellFolder);
      Marshal.ThrowExceptionForHR(result);
      return windowsDesktopShellFolder;
    }

    public static void SHOpenFolderAndSelectItems(IntPtr pidlFolder, IntPtr[] apidl, int dwFlags) {
      // The count is derived from the array, so it cannot disagree with it; a null array sends a
      // count of 0.
      uint childCount = (uint)(apidl != null ? apidl.Length : 0);
      int result = SHOpenFolderAndSelectItems_(pidlFolder, childCount, apidl, dwFlags);
      Marshal.ThrowExceptionForHR(result);
    }
  }
}
